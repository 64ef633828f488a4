// Shared screen script. A view describes its job (the API actions it calls and the fields it shows);
// Nyx.screen turns that into forms whose buttons call the Web API (GET with a query string, POST with a
// JSON body), a result table and an edit form.
var Nyx = (function () {
  var src = document.currentScript ? document.currentScript.src : '';
  var root = src ? src.replace(/Scripts\/nyx\.js.*$/, '') : '/';

  function el(tag, attrs, children) {
    var e = document.createElement(tag);
    for (var k in (attrs || {})) {
      if (k === 'text') e.textContent = attrs[k];
      else if (k.indexOf('on') === 0) e.addEventListener(k.substring(2), attrs[k]);
      else e.setAttribute(k, attrs[k]);
    }
    (children || []).forEach(function (c) { if (c) e.appendChild(c); });
    return e;
  }

  function query(data) {
    return Object.keys(data || {}).map(function (k) {
      var v = data[k];
      if (Array.isArray(v)) v = v.join(',');
      return encodeURIComponent(k) + '=' + encodeURIComponent(v === null || v === undefined ? '' : v);
    }).join('&');
  }

  // action is "Controller/Action"; resolves with the answer (JSON when it is JSON).
  function call(method, action, data) {
    var url = root + 'api/' + action;
    var opts = { method: method, credentials: 'same-origin', headers: { 'Accept': 'application/json' } };
    if (method === 'GET') { var q = query(data); if (q) url += (url.indexOf('?') < 0 ? '?' : '&') + q; }
    else if (data && Object.keys(data).some(function (k) { return data[k] instanceof File; })) { // an upload: multipart form data
      opts.body = new FormData();
      Object.keys(data).forEach(function (k) { opts.body.append(k, data[k]); });
    } else { opts.headers['Content-Type'] = 'application/json'; opts.body = JSON.stringify(data === undefined ? null : data); }
    return fetch(url, opts).then(function (r) {
      if (r.status === 401) { location.href = root + 'Login.html?ReturnUrl=' + encodeURIComponent(location.pathname); throw new Error('401'); }
      return r.text().then(function (t) {
        var body; try { body = t ? JSON.parse(t) : null; } catch (e) { body = t; }
        if (!r.ok) throw new Error(r.status + ' ' + (body && (body.ExceptionMessage || body.Message) || t));
        return body;
      });
    });
  }

  function getPath(o, name) {
    return name.split('.').reduce(function (a, k) { return a === null || a === undefined ? undefined : a[k]; }, o);
  }

  function setPath(o, name, v) {
    var ks = name.split('.'), last = ks.pop();
    ks.forEach(function (k) { if (o[k] === null || typeof o[k] !== 'object') o[k] = {}; o = o[k]; });
    o[last] = v;
  }

  var STATUS = [[0, 'Todos'], [1, 'Activo'], [2, 'Cancelado']];

  // field: {name, label, type: text|number|date|bool|status|select|list|file, options: [[value, text]], value}
  function input(f) {
    var i;
    if (f.type === 'status' || f.type === 'select') {
      i = el('select', { name: f.name });
      (f.options || STATUS).forEach(function (o) { i.appendChild(el('option', { value: o[0], text: o[1] })); });
    } else if (f.type === 'bool') i = el('input', { name: f.name, type: 'checkbox' });
    else i = el('input', { name: f.name, type: f.type === 'number' || f.type === 'date' || f.type === 'file' ? f.type : 'text' });
    if (f.readonly) i.readOnly = true;
    if (f.value !== undefined) write(i, f, f.value);
    return i;
  }

  function read(i, f) {
    if (f.type === 'bool') return i.checked;
    if (f.type === 'file') return i.files[0] || null;
    if (f.type === 'number' || f.type === 'status' || (f.type === 'select' && !isNaN(Number(i.value)) && i.value !== ''))
      return i.value === '' ? 0 : Number(i.value);
    if (f.type === 'list') return i.value.split(',').filter(function (s) { return s.trim() !== ''; }).map(Number);
    if (f.type === 'date') return i.value || null;
    if (f.type === 'json') return i.value ? JSON.parse(i.value) : null;
    return i.value;
  }

  function write(i, f, v) {
    if (f.type === 'bool') i.checked = !!v;
    else if (f.type === 'date') i.value = v ? String(v).substring(0, 10) : '';
    else if (f.type === 'json') i.value = v === null || v === undefined ? '' : typeof v === 'string' ? v : JSON.stringify(v);
    else { i.value = v === null || v === undefined ? '' : v; if (i.selectedIndex < 0) i.selectedIndex = 0; } // a select always holds one of its options
  }

  // Builds a form of fields; returns {node, values(), fill(obj)}.
  function form(fields) {
    var inputs = fields.map(function (f) { return input(f); });
    var node = el('div', { 'class': 'nyx-form' }, fields.map(function (f, n) {
      return el('label', {}, [document.createTextNode((f.label || f.name) + ' '), inputs[n]]);
    }));
    return {
      node: node,
      values: function (base) {
        var o = base ? JSON.parse(JSON.stringify(base)) : {};
        fields.forEach(function (f, n) { setPath(o, f.name, read(inputs[n], f)); });
        return o;
      },
      fill: function (o) { fields.forEach(function (f, n) { write(inputs[n], f, o ? getPath(o, f.name) : f.value); }); } // no record: the fields' own values
    };
  }

  function show(out, v) { out.textContent = typeof v === 'string' ? v : JSON.stringify(v, null, 2); }

  // cfg: {title, columns: [names], forms: [{title, action, method, fields, body (the field sent as the body), path (the field
  // added to the action's path)}], edit: {get, save, more ([text, action]: other buttons posting the record), cancel,
  // cancelMany, cancelManyPost (ids in a POST body), base (what a new record starts from), fields}, load (an id
  // to open in the edit form)}. A field of type json holds a JSON value (a list of lines, ...). A form
  // answer that is a list fills the table; any other answer is shown as it is.
  function screen(cfg) {
    var host = document.getElementById('nyx') || document.body;
    var out = el('pre', { 'class': 'nyx-out' });
    var table = el('table', { 'class': 'nyx-table', border: '1' });
    var edit = cfg.edit, editForm = edit && edit.fields ? form(edit.fields) : null, current = null;

    function load(id) {
      call('GET', edit.get, { id: id }).then(function (o) { current = o; editForm.fill(o); show(out, o); }).catch(function (e) { show(out, e.message); });
    }

    // Posts the edit form (over the record it shows) to action and shows the answer there; an answered record (not true/false) fills the form.
    function post(action) {
      return function () {
        call('POST', action, editForm.values(current || edit.base)).then(function (r) { if (r && typeof r === 'object') { current = r; editForm.fill(r); } show(out, r === null ? 'No se guardó' : r); }).catch(function (e) { show(out, e.message); });
      };
    }

    function fillTable(list) {
      table.innerHTML = '';
      var cols = cfg.columns || Object.keys(list[0] || {});
      table.appendChild(el('tr', {}, [el('th', { text: '' })].concat(cols.map(function (c) { return el('th', { text: c }); }))));
      list.forEach(function (r) {
        var actions = el('td', {}, [el('input', { type: 'checkbox', 'data-id': r.Id })]);
        if (edit && edit.get) actions.appendChild(el('button', { text: 'Editar', onclick: function () { load(r.Id); } }));
        table.appendChild(el('tr', {}, [actions].concat(cols.map(function (c) {
          var v = getPath(r, c);
          return el('td', { text: v === null || v === undefined ? '' : (typeof v === 'object' ? JSON.stringify(v) : v) });
        }))));
      });
    }

    host.appendChild(el('h2', { text: cfg.title || '' }));
    (cfg.forms || []).forEach(function (fc) {
      var f = form(fc.fields || []);
      host.appendChild(el('fieldset', {}, [el('legend', { text: fc.title || fc.action }), f.node,
        el('button', { text: fc.button || 'Ejecutar', onclick: function () {
          var data = f.values(), url = fc.action + (fc.path ? '/' + data[fc.path] : ''); // fc.query: a POST whose fields go in the query string
          call(fc.method || 'GET', fc.query ? url + '?' + query(data) : url, fc.query ? null : fc.body ? getPath(data, fc.body) : data).then(function (r) {
            var keys = r && typeof r === 'object' ? Object.keys(r) : [];
            var list = Array.isArray(r) ? r : keys.length === 1 && Array.isArray(r[keys[0]]) ? r[keys[0]] : null; // a list, or a DataSet of one table
            if (list) fillTable(list);
            show(out, list ? list.length + ' registro(s)' : r);
          }).catch(function (e) { show(out, e.message); });
        } })]));
    });
    if (editForm) {
      var buttons = [
        el('button', { text: 'Nuevo', onclick: function () { current = null; editForm.fill(null); } }),
        edit.save && el('button', { text: 'Guardar', onclick: post(edit.save) })];
      (edit.more || []).forEach(function (m) { buttons.push(el('button', { text: m[0], onclick: post(m[1]) })); });
      if (edit.cancel) buttons.push(el('button', { text: 'Cancelar', onclick: function () {
        call('GET', edit.cancel, { id: current ? current.Id : 0 }).then(function (r) { show(out, r); }).catch(function (e) { show(out, e.message); });
      } }));
      host.appendChild(el('fieldset', {}, [el('legend', { text: 'Registro' }), editForm.node].concat(buttons)));
    }
    if (edit && edit.cancelMany) host.appendChild(el('button', { text: 'Cancelar seleccionados', onclick: function () {
      var ids = [].slice.call(table.querySelectorAll('input[type=checkbox]:checked')).map(function (c) { return Number(c.getAttribute('data-id')); });
      (edit.cancelManyPost ? call('POST', edit.cancelMany, ids) : call('GET', edit.cancelMany, { ids: ids })).then(function (r) { show(out, r); }).catch(function (e) { show(out, e.message); });
    } }));
    host.appendChild(table);
    host.appendChild(out);
    if (cfg.load) load(cfg.load);
  }

  function num(name, value) { return { name: name, type: 'number', value: value }; }
  function date(name) { return { name: name, type: 'date' }; }

  return { root: root, call: call, form: form, show: show, screen: screen, num: num, date: date };
})();

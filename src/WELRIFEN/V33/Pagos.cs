/*
 * Pairs a Version string with a list of Pago entries; a new instance has an empty version and an
 * empty list that is ready to use.
 */
using System;
using System.Collections.Generic;

namespace WELRIFEN.V33
{
    public class Pagos
    {
        private string _version = string.Empty;
        private List<Pago> _pagos = new List<Pago>();
        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
        public List<Pago> pagos
        {
            get { return _pagos; }
            set { _pagos = value; }
        }
    }
}

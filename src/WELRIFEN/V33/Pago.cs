/*
 * Holds the values of one Pago as settable properties, with no checks or logic of its own. Every
 * string field starts as an empty string and each decimal as zero, so a new instance reads as
 * blank rather than null until callers fill it. Related entries live in a list and an Impuestos
 * object that are created with the instance, so callers can add to them at once.
 */
using System.Collections.Generic;

namespace WELRIFEN.V33
{
    public class Pago
    {
        private string _fechaPago = string.Empty;
        private string _formaDePagoP = string.Empty;
        private string _monedaP = string.Empty;
        /// <summary>
        /// Zero doubles as the unset value, so the code cannot tell an unassigned TipoCambioP from
        /// one set to 0.
        /// </summary>
        private decimal _tipoCambioP = 0;
        private decimal _monto = 0;
        private string _numOperacion = string.Empty;
        private string _rfcEmisorCtaOrd = string.Empty;
        private string _nomBancoOrdExt = string.Empty;
        private string _ctaOrdenante = string.Empty;
        private string _rfcEmisorCtaBen = string.Empty;
        private string _ctaBeneficiario = string.Empty;
        private string _tipoCadPago = string.Empty;
        private string _certPago = string.Empty;
        private string _cadPago = string.Empty;
        private string _selloPago = string.Empty;
        /// <summary>
        /// Created with the instance so DoctoRelacionado.Add works on a fresh Pago; the setter
        /// below can still replace it with another list or with null.
        /// </summary>
        private List<DoctoRelacionado> _doctoRelacionado = new List<DoctoRelacionado>();
        private Impuestos _impuestos = new Impuestos();

        /// <summary>
        /// Stored as a plain string: no date format or parsing is enforced here, so whatever text
        /// the caller sets is returned unchanged.
        /// </summary>
        public string FechaPago
        {
            get { return _fechaPago; }
            set { _fechaPago = value; }
        }
        public string FormaDePagoP
        {
            get { return _formaDePagoP; }
            set { _formaDePagoP = value; }
        }
        public string MonedaP
        {
            get { return _monedaP; }
            set { _monedaP = value; }
        }
        public decimal TipoCambioP
        {
            get { return _tipoCambioP; }
            set { _tipoCambioP = value; }
        }
        public decimal Monto
        {
            get { return _monto; }
            set { _monto = value; }
        }
        public string NumOperacion
        {
            get { return _numOperacion; }
            set { _numOperacion = value; }
        }
        public string RfcEmisorCtaOrd
        {
            get { return _rfcEmisorCtaOrd; }
            set { _rfcEmisorCtaOrd = value; }
        }
        public string NomBancoOrdExt
        {
            get { return _nomBancoOrdExt; }
            set { _nomBancoOrdExt = value; }
        }
        public string CtaOrdenante
        {
            get { return _ctaOrdenante; }
            set { _ctaOrdenante = value; }
        }
        public string RfcEmisorCtaBen
        {
            get { return _rfcEmisorCtaBen; }
            set { _rfcEmisorCtaBen = value; }
        }
        public string CtaBeneficiario
        {
            get { return _ctaBeneficiario; }
            set { _ctaBeneficiario = value; }
        }
        public string TipoCadPago
        {
            get { return _tipoCadPago; }
            set { _tipoCadPago = value; }
        }
        public string CertPago
        {
            get { return _certPago; }
            set { _certPago = value; }
        }
        public string CadPago
        {
            get { return _cadPago; }
            set { _cadPago = value; }
        }
        public string SelloPago
        {
            get { return _selloPago; }
            set { _selloPago = value; }
        }
        /// <summary>
        /// Returns the list object held in the field, so items added or removed through this getter
        /// change this Pago's own list.
        /// </summary>
        public List<DoctoRelacionado> DoctoRelacionado
        {
            get { return _doctoRelacionado; }
            set { _doctoRelacionado = value; }
        }
        public Impuestos Impuestos
        {
            get { return _impuestos; }
            set { _impuestos = value; }
        }

    }
}

/*
 * Holds the catalogs a payment uses: payment methods, banks, and the cheques received against a
 * payment. Methods and banks each keep a ledger account as a string. A cheque points to its
 * payment through IdPago and to its bank through IdBanco.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A payment method: offered for credit form IdFormaCredito (0: every form); Cuenta is its ledger account.</summary>
    public class MetodoPago
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// A method with 0 here is offered alongside whatever credit form is chosen, while one with
        /// 3 belongs only to form 3.
        /// </summary>
        public uint IdFormaCredito { get; set; }
        /// <summary>
        /// A string, not a number, so leading zeros or separators in an account are kept as
        /// written.
        /// </summary>
        public string Cuenta { get; set; }
        public Status Status { get; set; }
    }

    public class MetodosPago : List<MetodoPago>
    {
        public MetodosPago() { }

        public MetodosPago(int capacity) : base(capacity) { }

        public MetodosPago(IEnumerable<MetodoPago> list) : base(list) { }
    }

    /// <summary>A bank; Cuenta is its ledger account.</summary>
    public class Banco
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public string Cuenta { get; set; }
        public Status Status { get; set; }
    }

    public class Bancos : List<Banco>
    {
        public Bancos() { }

        public Bancos(int capacity) : base(capacity) { }

        public Bancos(IEnumerable<Banco> list) : base(list) { }
    }

    /// <summary>A cheque received for a payment.</summary>
    public class Cheque
    {
        public uint Id { get; set; }
        public uint IdPago { get; set; }
        public uint IdBanco { get; set; }
        /// <summary>
        /// A string, so folios with letters or leading zeros survive as given.
        /// </summary>
        public string Folio { get; set; }
        public string Cuenta { get; set; }
        /// <summary>
        /// Fully qualified because this file imports only System.Collections.Generic.
        /// </summary>
        public System.DateTime Fecha { get; set; }
        public decimal Importe { get; set; }
        public Status Status { get; set; }
    }

    public class Cheques : List<Cheque>
    {
        public Cheques() { }

        public Cheques(int capacity) : base(capacity) { }

        public Cheques(IEnumerable<Cheque> list) : base(list) { }
    }
}

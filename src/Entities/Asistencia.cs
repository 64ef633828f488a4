using System;

namespace Nyx.Entities
{
    /// <summary>One clock-in of an employee and, once out, its clock-out.</summary>
    public class Asistencia
    {
        public uint Id { get; set; }
        public uint IdEmpleado { get; set; }
        public DateTime Entrada { get; set; }
        public DateTime? Salida { get; set; }
        public MotivoAsistencia Motivo { get; set; }
        public string ObservacionesEntrada { get; set; }
        public string ObservacionesSalida { get; set; }
    }

    /// <summary>Why an employee clocked out; Ninguno while still in.</summary>
    public enum MotivoAsistencia
    {
        Ninguno = 0,
        FinJornada = 1,
        Comida = 2,
        Comision = 3,
        Personal = 4
    }
}

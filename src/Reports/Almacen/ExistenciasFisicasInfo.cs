/*
 * A named list of ExistenciaFisicaInfo items; each constructor passes its argument straight to
 * List<T>.
 */
using System.Collections.Generic;

namespace Nyx.Reports.Almacen
{
  public class ExistenciasFisicasInfo : List<ExistenciaFisicaInfo>
  {
    public ExistenciasFisicasInfo() { }

    public ExistenciasFisicasInfo(int capacity) : base(capacity) { }

    public ExistenciasFisicasInfo(IEnumerable<ExistenciaFisicaInfo> list) : base(list) { }
  }
}

/*
 * Makes the jig that draws a bar's polyline; Bar.Create takes it so the jig can be replaced.
 */
using Vellara.Wrappers.AutoCAD;

namespace Vellara.BarServices
{
  public interface IBarJigFactory
  {
    IBarJig CreateBarJig(IApplicationWrapper application, IPolylineWrapper polyline);
  }
}

/*
 * Jig that draws a bar point by point; Bar.Create asks for input until the status is not OK.
 */
using Vellara.Wrappers.AutoCAD;

namespace Vellara.BarServices
{
  public interface IBarJig
  {
    IPromptResultWrapper GetUserInput();
  }
}

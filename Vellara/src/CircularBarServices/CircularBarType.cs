namespace Vellara.CircularBarServices
{
  /// <summary>
  /// Shape drawn by the strapping command: an arc unless the user ends the jig without an end angle,
  /// which asks for a full circle.
  /// </summary>
  public enum CircularBarType
  {
    Arc,
    Circle
  }
}

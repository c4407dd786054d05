/*
 * Signals COLOR_KEY_VISIBILITY_CHANGED and carries the new visibility, so handlers that match that
 * code can read Visible.
 */
namespace BrisaVo.Core.Acts
{
  using System.Diagnostics;


  public struct ColorKeyVisibilityAction : IAct
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly bool mVisible;


    public ColorKeyVisibilityAction(bool visible)
    {
      mVisible = visible;
    }


    public string Code
    {
      // The code is fixed and is not stored per instance.
      get { return Act.COLOR_KEY_VISIBILITY_CHANGED; }
    }


    public bool Visible
    {
      get { return mVisible; }
    }
  }
}

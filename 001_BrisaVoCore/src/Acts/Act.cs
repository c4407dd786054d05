/*
 * Act is a value type that names an action by a string code, and its equality and hashing depend
 * only on that code. The implicit conversion from string lets any of the static code strings be
 * used wherever an Act is expected. The static factories return IAct values of other types that
 * carry a session list or a session along with their code.
 */
namespace BrisaVo.Core.Acts
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using BrisaVo.Core.Sessions;


  public struct Act : IAct, IEquatable<string>
  {
    #region Fields

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly string mCode;

    #endregion



    #region Constructors

    public Act(string code)
    {
      // The code is stored as given and may be null; default(Act) also has a null code.
      mCode = code;
    }

    #endregion



    #region PublicStaticFields

    /// <summary>
    /// Each code string is the same text as its field name, so comparing by code text matches these
    /// fields.
    /// </summary>
    public static readonly string SETTINGS_PACK_CHANGED = "SETTINGS_PACK_CHANGED";

    public static readonly string RECORDING_STARTED = "RECORDING_STARTED";

    public static readonly string PERFORMER_VISIBILITY_CHANGED = "PERFORMER_VISIBILITY_CHANGED";

    public static readonly string MASK_MANAGER_VISIBILITY_CHANGED = "MASK_MANAGER_VISIBILITY_CHANGED";

    public static readonly string COLOR_KEY_VISIBILITY_CHANGED = "COLOR_KEY_VISIBILITY_CHANGED";

    public static readonly string PALETTE_CHANGED = "PALETTE_CHANGED";

    public static readonly string CURRENT_SESSION_WAS_CHANGED = "CURRENT_SESSION_WAS_CHANGED";

    public static readonly string USER_CHANGED_CURRENT_SESSION = "USER_CHANGED_CURRENT_SESSION";

    public static readonly string SESSION_LIST_WAS_CHANGED = "SESSION_LIST_WAS_CHANGED";

    public static readonly string SESSION_WAS_SAVED = "SESSION_WAS_SAVED";

    public static readonly string MXD_FILE_LIST_WAS_LOADED = "MXD_FILE_LIST_WAS_LOADED";

    public static readonly string MXD_FILE_WAS_CHANGED = "MXD_FILE_WAS_CHANGED";

    public static readonly string ASK_TO_EXIT_APPLICATION = "ASK_TO_EXIT_APPLICATION";

    public static readonly string EXIT_APPLICATION_APPROVED = "EXIT_APPLICATION_APPROVED";

    public static readonly string MASK_CHANGED = "MASK_CHANGED";

    public static readonly string CHART_TYPE_CHANGED = "CHART_TYPE_CHANGED";

    public static readonly string CURRENT_SENSEL_CHANGED = "CURRENT_SENSEL_CHANGED";

    public static readonly string PLAYER_STOPPED = "PLAYER_STOPPED";

    public static readonly string CAL_FRAME_TYPE_SELECTED = "CAL_FRAME_TYPE_SELECTED";

    public static readonly string PAINTER_VISIBILITY_CHANGED = "PAINTER_VISIBILITY_CHANGED";

    #endregion



    #region PublicNonStaticProperties

    public string Code
    {
      get { return mCode; }
    }

    #endregion



    #region PublicMethods

    public override string ToString()
    {
      // For example, an Act built from PALETTE_CHANGED prints as "Act: PALETTE_CHANGED".
      var s = GetType().Name + ": " + this.Code;
      return s;
    }


    public bool Equals(Act other)
    {
      // string.Equals compares ordinally and is case-sensitive, and two null codes count as equal.
      var result = string.Equals(Code, other.Code);
      return result;
    }


    public bool Is(string other)
    {
      // This binds to the Equals(string) overload, so a raw code string can be tested without
      // building an Act first.
      var result = Equals(other);
      return result;
    }


    public bool Equals(string other)
    {
      var result = Code == other;
      return result;
    }


    public override bool Equals(object obj)
    {
      // A null argument is rejected here before the type test runs.
      var result = ReferenceEquals(null, obj);

      if (result)
      {
        result = false;
      }
      else
      {
        // Only a boxed Act matches here; a string passed as object is not compared by its code.
        result = obj is Act && Equals((Act)obj);
      }

      return result;
    }


    public override int GetHashCode()
    {
      // A null code hashes to 0, which fits Equals treating two null codes as equal.
      var result = Code != null ? Code.GetHashCode() : 0;
      return result;
    }
    #endregion



    #region PublicStaticMethods

    /// <summary>
    /// This lets a plain string such as Act.MASK_CHANGED be passed where an Act is expected.
    /// </summary>
    public static implicit operator Act(string code)
    {
      var result = new Act(code);
      return result;
    }


    /// <summary>
    /// SESSION_LIST_WAS_CHANGED carrying the sessions now on the shelf.
    /// </summary>
    public static IAct SessionListWasChanged(IList<ISession> sessions)
    {
      var result = new SessionListWasChangedAct(sessions);
      return result;
    }


    /// <summary>
    /// CURRENT_SESSION_WAS_CHANGED carrying the new current session (null when there is none).
    /// </summary>
    public static IAct CurrentSessionWasChanged(ISession session)
    {
      var result = new CurrentSessionWasChangedAct(session);
      return result;
    }

    #endregion
  }
}

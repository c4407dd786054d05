/*
 * Shows the current session's comments in a docked text box and writes each edit back to the
 * session. The text is loaded when a session player is assigned. The drawing and enable hooks do
 * nothing, so frame changes do not reload it. The hide button asks the dispatcher to hide this
 * painter by its UI name.
 */
using System;
using System.Windows.Forms;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.Formula;
using BrisaVo.Core.Models;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.State;
using BrisaVo.SDK.Serialization;
using BrisaVo.Core.Sessions;
using BrisaVo.Core.Acts;

namespace BrisaVo.Core.Painters
{
    [SerializationGuid("0D086E1D-D17D-4599-87F6-76103DF4C1EB")]
    [SerializationVersion(1)]
    internal class CommentsPainter : BasePainter, IPainter, IDisposable, IWindowdPainter
    {
        #region Constructors

        public CommentsPainter(Control parent, IDispatcher d, string uiName)
            : base(parent)
        {
            // The handler captures uiName, so the command names the window this instance was built
            // for.
            control.bHide.Click += (s, e) =>
            {
                d.Dispatch(new HidePainterCommand(uiName, Painters.Painter.COMMENTS));
            };
            control.txtComments.TextChanged += TxtComments_TextChanged;
            this.ContentPanel.Controls.Add(this.control);
        }

        #endregion Constructors

        #region Public Methods

        public string Name
        {
            get { return Painter.COMMENTS; }
        }

        public void Assign(ISessionPlayer sessionPlayer, IFormulaArchivePack f)
        {
            base.Assign(sessionPlayer);
            // When the loaded text differs from the box, TextChanged fires and writes it back to
            // the session unchanged.
            OnFrameChanged(this.Session);
        }

        public Control Window
        {
            get
            {
                return this.ParentControl;
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void OnFrameChanged(ISessionData data)
        {
            this.control.ExecuteInUi(
                () =>
                {
                    this.control.txtComments.Text = data.Comments;
                });
        }

        #endregion Private Methods

        #region IPainter Members

        public void Draw(int frameNo)
        {
        }

        public void Disable()
        {
        }

        public void Enable()
        {
        }

        public bool ChangedInSession
        {
            get;
            set;
        }

        #endregion IPainter Members

        private void TxtComments_TextChanged(object sender, EventArgs e)
        {
            // Edits made before a session is assigned are kept only in the text box.
            if (this.Session != null)
                this.Session.Comments = control.txtComments.Text;
        }

        public void Dispose()
        {
            this.control?.Dispose();
        }

        #region Fields

        /// <summary>
        /// The initializer runs before the constructor body, so the control exists when its events
        /// are wired.
        /// </summary>
        private readonly CommentsControl control = new CommentsControl()
        {
            Dock = DockStyle.Fill,
        };

        #endregion Fields
    }
}

/*
 * Base class for painters that draw a session player's visible data into a scrollable panel
 * filling a parent control. Assign stores the player and refreshes the session snapshot. Show
 * makes the parent visible, then re-assigns from the player and asks it to redraw.
 */
using System.Diagnostics;
using System.Windows.Forms;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.Sessions;

namespace BrisaVo.Core.Painters
{
    public abstract class BasePainter
    {
        protected Control ParentControl;
        protected ISessionPlayer Player;
        protected Panel ContentPanel;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ISessionData session;
        /// <summary>
        /// A painter with no parent control always counts as active.
        /// </summary>
        public bool IsActive => this.ParentControl == null || this.ParentControl.Visible;
        protected ISessionData Session => this.session;

        /// <summary>
        /// With a null parent no panel is created, and Hide and Show do nothing to the UI.
        /// </summary>
        protected BasePainter(Control parentControl)
        {
            if (parentControl != null)
            {
                this.ContentPanel = new Panel
                {
                    Dock = DockStyle.Fill,
                    AutoScroll = true
                };
                parentControl.Controls.Add(this.ContentPanel);
                this.ParentControl = parentControl;
            }
        }

        private void Assign(ISessionData value)
        {
            this.session = value;
        }

        public virtual void Assign(ISessionPlayer player)
        {
            this.Player = player;
            // Session is replaced with the player's current visible data on every call.
            this.Assign(player.GetSession().GetVisibleData());
        }

        /// <summary>
        /// Before any Assign there is no player, so Show only makes the parent visible.
        /// </summary>
        private void Update()
        {
            if (this.Player == null)
            {
                return;
            }
            this.Assign(this.Player);
            this.Player.ReDraw();
        }

        public void Hide()
        {
            this.ParentControl?.Hide();
        }

        public virtual void Show()
        {
            this.ParentControl?.Show();
            this.Update();
        }
    }
}

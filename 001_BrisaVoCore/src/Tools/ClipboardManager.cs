/*
 * Copies the player's current frame to the clipboard as tab-separated text, optionally only the
 * active selection and optionally with a header.
 */
using BrisaVo.Core.SessionPlayers;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;
using System.Windows.Forms;

namespace BrisaVo.Core.Tools
{
    public class ClipboardManager
    {
        public ClipboardManager()
        {
        }

        public void CopyFrame(ISessionPlayer player, bool includeHeader, bool useSelection)
        {
            // A null player, session or frame leaves the clipboard unchanged.
            var session = player?.GetSession();
            var frame = session?.GetFrame(session.CurrentFrameNo);
            if (frame == null)
            {
                return;
            }
            var selection = useSelection
                ? session.Data.Selections.GetActiveSelection()
                : null;

            // Tab separators let the text paste into spreadsheet columns; Clipboard.SetText needs
            // an STA thread.
            var csvSerializer = SdkServiceLocator.FrameCsvSerializerFactory().Create('\t');
            Clipboard.SetText(csvSerializer.Serialize(frame, selection, includeHeader));
        }
    }
}

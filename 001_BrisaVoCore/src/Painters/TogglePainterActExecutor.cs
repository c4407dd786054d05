/*
 * Turns a painter on or off when a toggle-painter command arrives. Execute filters acts by code
 * and passes the command to TogglePainterCo. TogglePainterCo looks the painter up by name and
 * flips its state inside the injected invoke callback.
 */
using System;
using System.Threading.Tasks;
using BrisaVo.Core.Acts;
using BrisaVo.Core.SessionPlayers;
using BrisaVo.Core.State;


namespace BrisaVo.Core.Painters
{
  class TogglePainterActExecutor : IActExecutor
  {
    private readonly ISessionPlayer sessionPlayer;
    private readonly Action<Action> invoke;
    private readonly IDispatcher logger;
    public TogglePainterActExecutor(ISessionPlayer sessionPlayer, Action<Action> invoke, IDispatcher logger)
    {
      this.sessionPlayer = sessionPlayer;
      this.invoke = invoke;
      this.logger = logger;
    }

    public Task Execute(IAct act)
    {
      // Other act codes are ignored. The returned task is already completed, since nothing here is
      // awaited.
      if (act.Code == Command.TOGGLE_PAINTER)
      {
        TogglePainterCo((TogglePainterCommand)act);
      }
      return Task.FromResult(0);
    }

    private void TogglePainterCo(TogglePainterCommand act)
    {
      var painter = sessionPlayer.GetPainter(act.PainterName);

      // The IsActive check and the enable or disable call both run inside invoke, so the state is
      // read in the same callback that changes it.
      invoke(() =>
                    {
                      if (painter.IsActive)
                      {
                        sessionPlayer.DisablePainter(painter);
                      }
                      else
                      {
                        sessionPlayer.EnablePainter(painter);
                      }
                    });
    }
  }
}

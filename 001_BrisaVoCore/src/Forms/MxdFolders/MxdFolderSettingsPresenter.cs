/*
 * Runs the folder settings dialog. It loads the saved settings, wraps them in a view model,
 * attaches handlers and shows the form modally. On OK it collects the form's data and validates
 * it; on success it copies the data into the loaded settings, passes them to the updater,
 * dispatches MXD_LIST_CHANGED and closes the form. On failure it shows the message and leaves the
 * dialog open. Cancel closes through its DialogResult without saving.
 */
using BrisaVo.Core.Apps;
using BrisaVo.Core.Configs.MxdFolders;
using BrisaVo.Core.Tools;
using System;
using System.IO;
using BrisaVo.Core.State;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Forms.MxdFolders
{
  public class MxdFolderSettingsPresenter : IPresenterForm<MxdFolderSettingsForm>
  {
    private IDispatcher _dispatcher;
    private MxdFolderSettingsVm _folderSettingsVm;
    private MxdFolderUpdater _updater;
    private MxdFolderSettingsRepository _repository;
    private MxdFolderSettings _settings;
    private readonly IErrorDialog _errorDialog;

    public MxdFolderSettingsPresenter(IDispatcher dispatcher, MxdFolderSettingsRepository repository)
    {
      _dispatcher = dispatcher;
      _repository = repository;

      _updater = Di.Get<MxdFolderUpdater>();
      _errorDialog = Di.Get<IErrorDialog>();
    }

    public MxdFolderSettingsForm Form { get; set; }

    /// <summary>
    /// Handlers must be attached before ShowDialog, which blocks until the form closes.
    /// </summary>
    public void Start(BrisaVo.Core.Apps.IPresenterArgs args)
    {
      _settings = _repository.Get();
      _folderSettingsVm = new MxdFolderSettingsVm(_settings);

      Form.Load += Form_Load;
      Form.bOK.Click += bOK_Click;

      Form.Update(_folderSettingsVm);
      Form.ShowDialog();
    }

    public void Dispose()
    {
      Form?.Close();
      Form?.Dispose();
    }

    private void Save()
    {
      _folderSettingsVm = Form.CollectData();

      var error = Validate(_folderSettingsVm);
      var isSuccess = error.IsEmpty();
      if (isSuccess)
      {
        // The loaded settings object is changed in place before the updater receives it.
        _folderSettingsVm.Map(_settings);
        _updater.Update(_settings);

        _dispatcher.Dispatch(BrisaVo.Core.Acts.Command.MXD_LIST_CHANGED);

        // Closing the form here ends the ShowDialog call in Start.
        Dispose();
      }
      else
      {
        _errorDialog.Error(error);
      }
    }

    /// <summary>
    /// The selected folder is checked first, and the sync folder only when sync is on; the first
    /// message found is returned. For example, an empty selected folder yields "Input Mxd Folder".
    /// </summary>
    private string Validate(MxdFolderSettingsVm folderSettingsVm)
    {
      var parameter = "Mxd Folder";

      var result = ValidateFolder(folderSettingsVm.SelectedFolder, parameter);
      if (result != null)
      {
        return result;
      }

      var isSync = folderSettingsVm.IsSync;
      if (isSync)
      {
        result = ValidateFolder(folderSettingsVm.SyncFolder, "Synchronize to");
      }

      return result;
    }

    private string ValidateFolder(string path, string parameter)
    {
      var empty = path.IsEmpty();
      if (empty)
      {
        return "Input " + parameter;
      }

      // A non-empty path that does not exist returns a message naming that path.
      var exists = Directory.Exists(path);
      if (exists)
      {
        return null;
      }
      else
      {
        return "Folder " + path +
      " doesn't exist.\r\nCreate folder or input valid folder.";
      }
    }

    private void Initialize()
    {
    }

    private void Form_Load(object sender, EventArgs e)
    {
      Initialize();
    }

    private void bOK_Click(object sender, EventArgs e)
    {
      Save();
    }
  }


}

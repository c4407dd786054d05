/*
 * A modal dialog for choosing where map documents are kept. The user picks one of three folders
 * (local, network or custom) and may name a sync target. Update fills the controls from a view
 * model, and CollectData reads them back into a new one. The chosen folder is stored as a path,
 * not as a flag, so SelectFolder finds the matching radio button by comparing paths. Browsing to a
 * folder, or clicking into a path box, also checks that path's radio button, and the sync group is
 * enabled only while the sync box is checked.
 */
using System;
using System.Windows.Forms;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Forms.MxdFolders
{
  public partial class MxdFolderSettingsForm : Form
  {
    public MxdFolderSettingsForm()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Text boxes are filled before SelectFolder runs. Setting Checked to the value it already has
    /// raises no CheckedChanged, so the sync group's Enabled state is set directly here as well.
    /// </summary>
    public void Update(MxdFolderSettingsVm folderSettingsVm)
    {
      tbLocalFolder.Text = folderSettingsVm.LocalFolder;
      tbNetworkFolder.Text = folderSettingsVm.NetworkFolder;
      tbCustomFolder.Text = folderSettingsVm.CustomFolder;
      tbSyncFolder.Text = folderSettingsVm.SyncFolder;
      SelectFolder(folderSettingsVm);
      cbSync.Checked = folderSettingsVm.IsSync;
      groupBoxSync.Enabled = cbSync.Checked;
    }

    /// <summary>
    /// This builds a fresh settings object rather than editing the presenter's copy, so nothing is
    /// changed until the presenter maps it back after validation.
    /// </summary>
    public MxdFolderSettingsVm CollectData()
    {
      var mxdFolderSettings = new BrisaVo.Core.Configs.MxdFolders.MxdFolderSettings
      {
        CustomFolder = tbCustomFolder.Text,
        LocalFolder = tbLocalFolder.Text,
        NetworkFolder = tbNetworkFolder.Text,
        SyncFolder = tbSyncFolder.Text,
        SelectedFolder = GetSelectedFolder(),
        IsSync = cbSync.Checked
      };

      var mxdFolderSettingsVm = new MxdFolderSettingsVm(mxdFolderSettings);

      return mxdFolderSettingsVm;
    }

    /// <summary>
    /// Checked in the order network, then local; custom is the fallback, so it is also returned
    /// when no radio button is checked.
    /// </summary>
    private string GetSelectedFolder()
    {
      var isNetwork = rbNetworkFolder.Checked;
      if (isNetwork)
      {
        return tbNetworkFolder.Text;
      }

      var isLocal = rbLocalFolder.Checked;
      if (isLocal)
      {
        return tbLocalFolder.Text;
      }

      return tbCustomFolder.Text;
    }

    /// <summary>
    /// The network path is tested first, so if the network and custom paths are equal, network
    /// wins. A selected path that matches neither network nor custom selects local.
    /// </summary>
    private void SelectFolder(MxdFolderSettingsVm item)
    {
      var isNetwork = item.SelectedFolder.Equals(item.NetworkFolder);
      if (isNetwork)
      {
        rbNetworkFolder.Select();
        return;
      }

      var isCustom = item.SelectedFolder.Equals(item.CustomFolder);
      if (isCustom)
      {
        rbCustomFolder.Select();
      }
      else
      {
        rbLocalFolder.Select();
      }
    }

    /// <summary>
    /// The dialog opens at the current path. Cancelling returns an empty string, which each caller
    /// treats as "keep the old value".
    /// </summary>
    private string BrowseFolder(string path)
    {
      var folderBrowserDialog = new FolderBrowserDialog();
      folderBrowserDialog.SelectedPath = path;

      var isCanceled = folderBrowserDialog.ShowDialog() != DialogResult.OK;
      if (isCanceled)
      {
        return string.Empty;
      }

      return folderBrowserDialog.SelectedPath;
    }

    /// <summary>
    /// The box and radio button change only when a folder is actually picked, so browsing also
    /// makes that folder the selected one.
    /// </summary>
    private void bLocalFolder_Click(object sender, EventArgs e)
    {
      var selectedPath = BrowseFolder(tbLocalFolder.Text);

      var empty = selectedPath.IsEmpty();
      if (empty)
      {
        return;
      }

      tbLocalFolder.Text = selectedPath;
      rbLocalFolder.Select();
    }

    private void bCustomFolder_Click(object sender, EventArgs e)
    {
      var selectedPath = BrowseFolder(tbCustomFolder.Text);

      var empty = selectedPath.IsEmpty();
      if (empty)
      {
        return;
      }

      tbCustomFolder.Text = selectedPath;
      rbCustomFolder.Select();
    }

    private void bNetworkFolder_Click(object sender, EventArgs e)
    {
      var selectedPath = BrowseFolder(tbNetworkFolder.Text);

      var empty = selectedPath.IsEmpty();
      if (empty)
      {
        return;
      }

      tbNetworkFolder.Text = selectedPath;
      rbNetworkFolder.Select();
    }

    /// <summary>
    /// Browsing works only while sync is checked; it updates the path without touching any radio
    /// button.
    /// </summary>
    private void bSyncFolder_Click(object sender, EventArgs e)
    {
      var isSync = cbSync.Checked;
      if (isSync)
      {
        var selectedPath = BrowseFolder(tbSyncFolder.Text);
        var isEmpty = selectedPath.IsEmpty();
        if (isEmpty)
        {
          return;
        }

        tbSyncFolder.Text = selectedPath;
      }
    }

    private void cbSync_CheckedChanged(object sender, EventArgs e)
    {
      groupBoxSync.Enabled = cbSync.Checked;
    }

    /// <summary>
    /// Select on the radio button moves focus to it, so Focus hands focus back to the box the user
    /// clicked.
    /// </summary>
    private void tbLocalFolder_MouseClick(object sender, MouseEventArgs e)
    {
      rbLocalFolder.Select();
      tbLocalFolder.Focus();
    }

    private void tbNetworkFolder_MouseClick(object sender, MouseEventArgs e)
    {
      rbNetworkFolder.Select();
      tbNetworkFolder.Focus();
    }

    private void tbCustomFolder_MouseClick(object sender, MouseEventArgs e)
    {
      rbCustomFolder.Select();
      tbCustomFolder.Focus();
    }
  }
}

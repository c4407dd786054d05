/*
 * Provides a modal dialog for one chart QA profile. ShowDialog(vm) copies the view model into the
 * controls. The apply button packs the fields into a fresh view model and raises OnApply. The
 * subscriber validates and closes the form itself; if it leaves an ErrorMessage, the dialog stays
 * open and redisplays the values with the message.
 */
using System;
using System.Windows.Forms;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Painters.Charts.QaProfiles
{
	internal partial class ChartQaProfileForm : Form
	{
		public ChartQaProfileForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Метод вызывается при нажатии на кнопку Применить
		/// </summary>
		public event Action<ChartQaProfileVm> OnApply;

		/// <summary>
		/// Показать окно
		/// </summary>
		public void ShowDialog( ChartQaProfileVm aViewModel )
		{
			SyncView(aViewModel);
			ShowDialog();
		}

		private void Button2Click( object sender, EventArgs e )
		{
			// Setting DialogResult on a modal form closes it.
			DialogResult = DialogResult.Cancel;
		}

		private void ButtonApplyClick( object sender, EventArgs e )
		{
			var vm = new ChartQaProfileVm
			{
				Name        = textBoxName.Text,
				WeightInLb  = textBoxScale.Text,
				IsEnable    = checkBoxIsEnable.Checked,
				Deviation   = textBoxDeviation.Text
			};
			OnApply?.Invoke(vm);
			if( vm.ErrorMessage.IsNotEmpty() )
			{
				SyncView(vm);
			}
		}

		private void SyncView( ChartQaProfileVm aViewModel )
		{
			textBoxName.Text      = aViewModel.Name;
			textBoxDeviation.Text = aViewModel.Deviation;
			textBoxScale.Text     = aViewModel.WeightInLb;

			labelError.Text = aViewModel.ErrorMessage;
			checkBoxIsEnable.Checked = aViewModel.IsEnable;
		}
	}
}

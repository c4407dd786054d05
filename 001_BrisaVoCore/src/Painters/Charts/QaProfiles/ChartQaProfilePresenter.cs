/*
 * Opens the QA profile dialog for a device and writes the edited profile back. Start wires the
 * form's OnApply to Save and fills the view model from the stored profile, or from a new
 * ChartQaProfile when none exists. Save validates first and leaves the dialog open with a message
 * on failure. Otherwise it replaces the profile in the device's settings, dispatches a save to the
 * current device and a settings-pack update, and closes the form.
 */
using BrisaVo.Core.Apps;
using System.Globalization;
using JetBrains.Annotations;
using BrisaVo.Core.Acts;
using BrisaVo.Core.Extensions;
using BrisaVo.Core.State;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Extensions;

namespace BrisaVo.Core.Painters.Charts.QaProfiles
{
	internal class ChartQaProfilePresenter : IPresenterForm<ChartQaProfileForm>
	{
		private readonly IDispatcher _dispatcher;

		public ChartQaProfilePresenter( IDispatcher dispatcher )
		{
			_dispatcher = dispatcher;
		}

		/// <summary>
		/// Ссылка на класс окна
		/// </summary>
		public ChartQaProfileForm Form { get; set; }

		/// <summary>
		/// Запустить презентер
		/// </summary>
		public void Start( [ NotNull ] IPresenterArgs aArgs )
		{
			var args   = ( ChartQaProfileArgs ) aArgs;
			var device = args.Device;

			Form.OnApply += profile =>
			{
				Save(profile, device);
			};

			ChartQaProfile qaProfile = device.SettingsPack.ChartPrefs.QaProfile
									   ?? new ChartQaProfile();

			// Deviation is kept as a fraction but edited as a percent: 0.05 is shown as 5, and
			// Save divides by 100 again.
			var viewModel = new ChartQaProfileVm
			{
				Deviation   = ( qaProfile.Deviation *100 ).ToString(CultureInfo.CurrentCulture),
				IsEnable    = qaProfile.IsEnable,
				Name        = qaProfile.Name,
				WeightInLb = qaProfile.WeightInLb.ToString(CultureInfo.CurrentCulture)
			};
			Form.ShowDialog(viewModel);
		}


		/// <summary>
		///  Сохранить изменения.
		/// </summary>
		private void Save( ChartQaProfileVm aViewModel, IEldedexDevice aDevice)
		{
			aViewModel.ErrorMessage = Validate(aViewModel);
			if( aViewModel.ErrorMessage.IsNotEmpty() )
			{
				return;
			}
			// Validate has already checked these strings with TryParse, so Parse cannot throw
			// here; both use the current culture, matching the ToString calls in Start.
			var qaProfile = new ChartQaProfile
			{
				Name        = aViewModel.Name,
				WeightInLb = double.Parse(aViewModel.WeightInLb),
				Deviation   = double.Parse(aViewModel.Deviation) / 100,
				IsEnable    = aViewModel.IsEnable
			};
			aDevice.SettingsPack.ChartPrefs.QaProfile = qaProfile;
			// The command hands its own device to SaveAtDevice, which sets the profile on that
			// device and calls Save on it.
			_dispatcher.Dispatch(new SaveSettingsToCurrentDeviceCommand(d => SaveAtDevice(d, qaProfile)));
			_dispatcher.Dispatch(new UpdateSettingsPackCommand(aDevice.SettingsPack));
			Form.Close();
		}

		/// <summary>
		/// Сохранить профиль
		/// </summary>
		private void SaveAtDevice( IEldedexDevice aDevice, ChartQaProfile aQaProfile )
		{
			aDevice.SettingsPack.ChartPrefs.QaProfile = aQaProfile;
			aDevice.Save();
		}

		/// <summary>
		/// Проверить введенные данные
		/// </summary>
		private string Validate( ChartQaProfileVm aViewModel )
		{
			if( aViewModel.Name.IsEmpty() )
				return "Введите имя профиля.";

			// Weight is accepted from 1 to 9999, inclusive.
			if( !double.TryParse(aViewModel.WeightInLb, out var scale) || scale < 1 || scale > 9999 )
				return "Введите число от 1 до 9999 в поле \"Вес, унций\".";

			if( !double.TryParse(aViewModel.Deviation, out var dev) || dev < 1 || dev > 99 )
				return "Введите число от 1 до 70 в поле \"Отклонение от эталона\".";

			return null;
		}

		public void Dispose()
		{
			Form?.Dispose();
		}
	}
}

/*
 * Builds device command strings from settings stored as code→value pairs. A static keyMap, built
 * once on first construction, resolves property names in several casings, and each lowercased
 * code, to codes such as FPR, D, L, G, IBF, M and U. BuildCommandString writes every stored pair
 * as the upper-case code followed by its value zero-padded to the code's width. The static Format
 * helpers each produce one such command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.SDK.Devices;

internal sealed class SettingsCommandBuilder
{
	private readonly Dictionary<string, int> settings;
	private static Dictionary<string, string> keyMap;

	#region Constructors

	#region Ctors

	public SettingsCommandBuilder()
	{
		InitializeKeyMap();
		settings = new Dictionary<string, int>();
	}
	public SettingsCommandBuilder(EldedexSettings eldedexSettings) : this ()
	{
		ApplySettings(eldedexSettings);
	}

	public SettingsCommandBuilder(DeviceParameters parameters) : this ()
	{
		ApplyParameters(parameters);
	}

	#endregion

	#endregion

	private void InitializeKeyMap()
	{
		if (keyMap != null) return;

		var dummy = new EldedexSettings();
		keyMap = new Dictionary<string, string>()
			  {
				  { nameof(dummy.FramesPerRequest).ToLower(), "FPR" },
				  { nameof(dummy.FramesPerRequest), "FPR" },
				  { nameof(dummy.Delay).ToLower(), "D" },
				  { nameof(dummy.Latency).ToLower(), "L" },
				  { nameof(dummy.Gain).ToLower(), "G" },
				  { nameof(dummy.Gain), "G" },
				  { "FrameBeginningMarked".ToLower(), "IBF" },
				  { nameof(dummy.IsFrameBeginningMarked).ToLower(), "IBF" },
				  { nameof(dummy.Mmode).ToLower(), "M" },
				  { nameof(dummy.UdpMode), "U" },
			  };

		// Each code is also mapped from its lowercase form, so "g", or 'G' passed to
		// ApplySettingChar, resolves to "G". Distinct stops FPR, G and IBF from being added twice,
		// which would throw.
		var toAdd = keyMap.Values.Distinct().ToList();
		foreach (var item in toAdd)
		{
			keyMap.Add(item.ToLower(), item);
		}

	}

	/// <summary>
	/// Returns a custom format string of zeros: D and L pad to 4 digits, G, M and U to 3, FPR to 2,
	/// and IBF to 1. Wider values are not cut, and any other key throws NotSupportedException.
	/// </summary>
	private static string GetDigitFormat(string key)
	{
		var required = 0;
		var lower = key.ToLower();
		switch (lower)
		{
			case "d": case "l":
			required = 4;
			break;

			case "g": case "m": case "u":
			required = 3;
			break;

			case "fpr":
			required = 2;
			break;

			case "ibf":
			required = 1;
			break;
		}

		if (required == 0) throw new NotSupportedException();
		var result = new string('0', required);
		return result;
	}

	private static string FormatSetting(string key, int value)
	{
		// For example, key "d" with 25 gives "D0025".
		var result = key.ToUpper() + value.ToString(GetDigitFormat(key));
		return result;
	}

	public static string FormatIntCommand(int value)
	{
		var result = FormatSetting("FPR", value);
		return result;
	}

	public static string FormatModeCommand(Mmode mode)
	{
		var result = FormatSetting("M", (int)mode);
		return result;
	}

	public static string FormatCodeCommand(int value)
	{
		var result = FormatSetting("G", value);
		return result;
	}

	public static string FormatIndexCommand(int value)
	{
		var result = FormatSetting("D", value);
		return result;
	}

	public static string FormatFlagCommand(bool value)
	{
		var result = FormatSetting("IBF", value ? 1 : 0);
		return result;
	}

	public static string FormatAddressCommand(string value)
	{
		// Bypasses FormatSetting: "12" becomes "d0012", and strings of four or more characters
		// stay as they are.
		value = value.PadLeft(4, '0');
		var result = "d" + value;
		return result;
	}
	public void AddSetting(string key, int value)
	{
		// Add throws when the code is already present, so each setting can be added only once;
		// UpdateSetting overwrites instead. Unmapped keys throw KeyNotFoundException.
		settings.Add(keyMap[key.ToLower()], value);
	}
	public void ApplySettings(EldedexSettings eldedexSettings)
	{
		SetDelay(eldedexSettings.Delay);
		SetGain(eldedexSettings.Gain);
		SetFramesPerRequest(eldedexSettings.FramesPerRequest);
		SetFrameBeginningMarked(eldedexSettings.IsFrameBeginningMarked);
		SetLatency(eldedexSettings.Latency);
		SetMmode(eldedexSettings.Mmode);
	}

	private void ApplyParameters(DeviceParameters parameters)
	{
		SetDelay(parameters.GetGain());
		SetGain(parameters.GetHeight());
		SetFramesPerRequest(parameters.GetWidth());
		SetFrameBeginningMarked(parameters.IsEnabled());
		SetLatency(parameters.GetDelay());
		SetMmode(parameters.GetMode());
	}

	public void ApplySettingChar(char key, int value)
	{
		UpdateSetting(key.ToString(), value);
	}
	public void UpdateSetting(string key, int value)
	{
		settings[keyMap[key.ToLower()]] = value;
	}

	public void RemoveSetting(string key)
	{
		settings.Remove(keyMap[key.ToLower()]);
	}

	public void SetDelay(int value)
	{
		AddSetting(nameof(EldedexSettings.Delay), value);
	}

	public void SetGain(int value)
	{
		AddSetting(nameof(EldedexSettings.Gain), value);
	}

	public void SetLatency(int value)
	{
		AddSetting(nameof(EldedexSettings.Latency), value);
	}

	public void SetFramesPerRequest(int value)
	{
		AddSetting(nameof(EldedexSettings.FramesPerRequest).ToLower(), value);
	}

	public void SetFrameBeginningMarked(bool value)
	{
		AddSetting(nameof(EldedexSettings.IsFrameBeginningMarked).ToLower(), value ? 1 : 0);
	}

	public void SetMmode(Mmode mode)
	{
		// Undefined leaves the M entry out entirely.
		if (mode != Mmode.Undefined)
			AddSetting("Mmode".ToLower(), (int)mode);
	}

	public string BuildCommandString()
	{
		var parts = new List<string>();
		// Entries are emitted in the dictionary's enumeration order.
		foreach (var kvp in settings)
		{
			parts.Add(FormatSetting(kvp.Key, kvp.Value));
		}
		var result = string.Join(string.Empty, parts);
		return result;
	}
}

/*
 * Builds property-grid view models for settings objects and lets subclasses hide properties or
 * make them read-only at run time. Create looks up the view-model type for the model's runtime
 * type and constructs it with the model as its argument. ChangeBrowsability and ChangeReadOnly
 * edit the matching attribute on the property's descriptor, then raise OnPropertySettingsChange so
 * that listeners can refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;

namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
	public abstract class BasePropertyGridVm
	{
		[Browsable(false)]
		public abstract string GetName
		{
			get;
		}

		/// <summary>
		/// Keys are matched on the exact runtime type, so a subclass of a mapped settings type is
		/// not found.
		/// </summary>
		private static readonly Dictionary<Type, Type> viewModelTypes = new Dictionary<Type, Type>
		{
			{
				DeviceSettingsVm.ModelType,
				typeof(DeviceSettingsVm)
			},
			{
				typeof(SDK.Devices.EldedexSettings),
				typeof(EldedexSettingsVm)
			},
			{
				SessionPlayerSettingsVm.ModelType,
				typeof(SessionPlayerSettingsVm)
			},
			{
				ChartPreferencesVm.ModelType,
				typeof(ChartPreferencesVm)
			},
			{
				DrawPreferences2DVm.ModelType,
				typeof(DrawPreferences2DVm)
			},
			{
				DrawPreferences3DVm.ModelType,
				typeof(DrawPreferences3DVm)
			},
			{
				HistogramPreferencesVm.ModelType,
				typeof(HistogramPreferencesVm)
			}
		};

		public event Action OnPropertySettingsChange;

		/// <summary>
		/// Throws EldedexException for any model type not in the map.
		/// </summary>
		public static BasePropertyGridVm Create(AbstractSettings model)
		{
			Type modelType = model.GetType();
			bool unknownType = !viewModelTypes.ContainsKey(modelType);
			if (unknownType)
			{
				throw new EldedexException(ErrorCode.EldedexException, "Unexpected settings type: " + modelType.Name);
			}
			Type viewModelType = viewModelTypes[model.GetType()];
			// Activator picks the view model's constructor that accepts the model and throws if
			// there is none.
			BasePropertyGridVm viewModel = (BasePropertyGridVm)Activator.CreateInstance(viewModelType, model);
			BasePropertyGridVm result = viewModel;
			return result;
		}

		public abstract void FillModel(object model);

		/// <summary>
		/// Changes a private field of the property's BrowsableAttribute or ReadOnlyAttribute through reflection.
		/// TypeDescriptor caches descriptors per type, so every instance of this view-model type
		/// sees the change. If the property or the field is not found, nothing happens.
		/// </summary>
		private void SetAttributeField(string fieldName, string propertyName, bool value)
		{
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(GetType()).Find(propertyName, false);
			bool noProperty = propertyDescriptor == null;
			if (!noProperty)
			{
				// "isReadOnly" selects ReadOnlyAttribute, and any other field name selects
				// BrowsableAttribute.
				Attribute browsableAttribute = propertyDescriptor.Attributes[fieldName == "isReadOnly" ? typeof(ReadOnlyAttribute) : typeof(BrowsableAttribute)];
				global::System.Reflection.FieldInfo field = browsableAttribute.GetType().GetField(fieldName, global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic);
				bool noField = field == null;
				if (!noField)
				{
					object currentValue = field.GetValue(browsableAttribute);
					bool changed = !((bool)currentValue == value);
					if (changed)
					{
						field.SetValue(browsableAttribute, value);
					}
					// The event fires whenever the field exists, even when the value was already
					// the one asked for.
					this.OnPropertySettingsChange?.Invoke();
				}
			}
		}

		protected void ChangeBrowsability(string propertyName, bool browsable)
		{
			SetAttributeField("browsable", propertyName, browsable);
		}

		protected void ChangeReadOnly(string propertyName, bool readOnly)
		{
			SetAttributeField("isReadOnly", propertyName, readOnly);
		}
	}
}

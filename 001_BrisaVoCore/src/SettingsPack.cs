/*
 * Bundles six preference groups (2D, 3D, histogram, chart, session player, status bar) into one
 * serializable object. The public constructor makes default instances, and Clone goes through the
 * protected copy constructor, which clones each group by CloneSettings. GetObjectData writes each
 * group under its own key. The serialization constructor reads PlayerSettings first. It then reads
 * the other five groups either from parallel SettingsArray/GuidArray arrays, when SettingsArray is
 * present, or from the same named keys GetObjectData writes.
 */
using System;
using System.Collections.Generic;
using BrisaVo.Core.Painters;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.Core
{
    [SerializationVersion(1)]
    [SerializationGuid("3858BDBA-E134-4163-ACAC-9CA84D8B2C48")]
    public class SettingsPack : IMxSerializable
    {
        public SettingsPack()
        {
            DrawPrefs2D = new Visualization.DrawPreferences2D();
            DrawPrefs3D = new Visualization.DrawPreferences3D();
            HistogramPrefs = new Visualization.HistogramPreferences();
            ChartPrefs = new Models.Preferences.ChartPreferences();
            PlayerSettings = new SessionPlayers.SessionPlayerSettings();
            StatusBarPreferences = new StatusBarPreferences();
        }

        protected SettingsPack(SettingsPack e)
        {
            // Each group goes through its own CloneSettings and is cast back, so the clone holds
            // what CloneSettings returns rather than the source's references.
            DrawPrefs2D = (Visualization.DrawPreferences2D)e.DrawPrefs2D.CloneSettings();
            DrawPrefs3D = (Visualization.DrawPreferences3D)e.DrawPrefs3D.CloneSettings();
            HistogramPrefs = (Visualization.HistogramPreferences)e.HistogramPrefs.CloneSettings();
            ChartPrefs = (Models.Preferences.ChartPreferences)e.ChartPrefs.CloneSettings();
            PlayerSettings = (SessionPlayers.SessionPlayerSettings)e.PlayerSettings.CloneSettings();
            StatusBarPreferences = (StatusBarPreferences)e.StatusBarPreferences.CloneSettings();
        }

        protected SettingsPack(MxSerializationInfo e)
        {
            // PlayerSettings is read by the same key in both layouts; only the other five groups
            // depend on which layout is present.
            PlayerSettings = (SessionPlayers.SessionPlayerSettings)e.GetValue("PlayerSettings");
            if (e.ContainsName("SettingsArray"))
            {
                // The array layout pairs settings[i] with guids[i], so the two arrays must be
                // parallel: a shorter SettingsArray throws IndexOutOfRangeException, and a
                // repeated guid makes Dictionary.Add throw.
                var dictionary = new Dictionary<Guid, AbstractSettings>();

                var settings = (AbstractSettings[])e.GetValue("SettingsArray");
                Guid[] guids;

                // GuidArray may hold Guid values or Type objects; when the cast to Guid[] fails,
                // the catch rereads it as Type[] and turns each type into its serialization guid,
                // so both forms give the same keys.
                try
                {
                    guids = (Guid[])e.GetValue("GuidArray");
                }
                catch (Exception)
                {
                    var typesArray = (Type[])e.GetValue("GuidArray");
                    guids = new Guid[typesArray.Length];

                    for (var i = 0; i < typesArray.Length; i++)
                    {
                        guids[i] = SerializationUtils.GetSerializationGuid(typesArray[i]);
                    }
                }

                for (var i = 0; i < guids.Length; i++)
                {
                    dictionary.Add(guids[i], settings[i]);
                }

                // Groups are keyed by the serialization guid of the painter type that uses them,
                // and the status bar by its own type; any of these five missing from the array
                // throws KeyNotFoundException.
                DrawPrefs2D = (Visualization.DrawPreferences2D)dictionary[SerializationUtils.GetSerializationGuid(typeof(Painters.Painter2Ds.Painter2D))];
                DrawPrefs3D = (Visualization.DrawPreferences3D)dictionary[SerializationUtils.GetSerializationGuid(typeof(Painter3D))];
                HistogramPrefs = (Visualization.HistogramPreferences)dictionary[SerializationUtils.GetSerializationGuid(typeof(HistogramPainter))];
                ChartPrefs = (Models.Preferences.ChartPreferences)dictionary[SerializationUtils.GetSerializationGuid(typeof(Painters.Charts.ChartPainter))];
                StatusBarPreferences = (StatusBarPreferences)dictionary[SerializationUtils.GetSerializationGuid(typeof(StatusBarPreferences))];
            }
            else
            {
                DrawPrefs2D = (Visualization.DrawPreferences2D)e.GetValue("DrawPrefs2D");
                DrawPrefs3D = (Visualization.DrawPreferences3D)e.GetValue("DrawPrefs3D");
                HistogramPrefs = (Visualization.HistogramPreferences)e.GetValue("PrHist");
                ChartPrefs = (Models.Preferences.ChartPreferences)e.GetValue("PrChart");
                // A fresh StatusBarPreferences is passed as the fallback for this key, while the
                // other four keys are read by GetValue with no fallback.
                StatusBarPreferences = (StatusBarPreferences)e.Get<object>("StatusBarPreferences", new StatusBarPreferences());
            }
        }

        public SessionPlayers.SessionPlayerSettings PlayerSettings { get; set; }

        public Visualization.DrawPreferences2D DrawPrefs2D { get; set; }

        public Visualization.DrawPreferences3D DrawPrefs3D { get; set; }

        public Visualization.HistogramPreferences HistogramPrefs { get; set; }

        public Models.Preferences.ChartPreferences ChartPrefs;

        public StatusBarPreferences StatusBarPreferences { get; set; }

        public SettingsPack Clone()
        {
            var psp = new SettingsPack(this);

            return psp;
        }

        /// <summary>
        /// Writes only the named-key layout that the else branch of the serialization constructor
        /// reads, so keys such as PrHist and PrChart must stay in step with that reader.
        /// </summary>
        public void GetObjectData(MxSerializationInfo e)
        {
            e.AddValue("PlayerSettings", PlayerSettings);
            e.AddValue("DrawPrefs2D", DrawPrefs2D);
            e.AddValue("DrawPrefs3D", DrawPrefs3D);
            e.AddValue("PrHist", HistogramPrefs);
            e.AddValue("PrChart", ChartPrefs);
            e.AddValue("StatusBarPreferences", StatusBarPreferences);
        }
    }
}

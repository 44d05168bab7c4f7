/*
 * Bundles a diary with one of its spread settings as input for mappings, and rejects construction
 * unless the spread setting, diary, material favorite, machine profile and disc are all non-null.
 * The struct is readonly, but it holds references, so the Fertilizer setter and EnsureBoundary
 * change the shared diary and spread setting objects. Those changes are visible through every copy
 * of the struct.
 */
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies;
using SpreaderToolbox.ProductDatabase.Models;
using System;
using System.Linq;
using BoundarySpreadSetting = Selviria.SelmeRo.CommonTypes.Public.Stofflabor.SpreadSettingDependencies.BoundarySpreadSetting;

namespace SpreaderToolbox.ProductDatabase.Mappings
{
    public readonly struct MappingInput : IEquatable<MappingInput>
    {
        public SpreadSetting SpreadSetting { get; }
        public Diary Diary { get; }
        public AppFilterElement? Fertilizer
        {
            // Yields null when the material favorite has been cleared after construction.
            get => Diary.materialFavorite?.appFilterElement;
            set
            {
                // Recreates a cleared favorite so that assigning a fertilizer never fails on a
                // missing favorite.
                if (Diary.materialFavorite == null)
                    Diary.materialFavorite = new MaterialFavorite();
                Diary.materialFavorite.appFilterElement = value;
            }
        }
        public MachineProfile MachineProfile => Diary.machineProfile;

        /// <summary>
        /// Uses the diary's current spread settings and then runs the same validation as the
        /// two-argument constructor.
        /// </summary>
        public MappingInput(Diary diary) : this(diary.GetCurrentSpreadSettings(), diary)
        {
        }

        public MappingInput(SpreadSetting spreadSetting, Diary diary)
        {
            // Checks run in order, so only the first missing part is reported.
            if (spreadSetting == null)
                throw InvalidPropertyException.Create(nameof(spreadSetting));
            if (diary == null)
                throw InvalidPropertyException.Create(nameof(diary));
            
            if (diary.materialFavorite == null)
                throw InvalidPropertyException.Create(nameof(diary.materialFavorite));
            if (diary.machineProfile == null)
                throw InvalidPropertyException.Create(nameof(diary.machineProfile));
            if (spreadSetting.disc == null)
                throw InvalidPropertyException.Create<Disc>(x => x.disc);
            
            SpreadSetting = spreadSetting;
            Diary = diary;
        }

        /// <summary>
        /// A missing spreader gives a null machine type, which matches only a null argument.
        /// </summary>
        public bool IsMachine(string settingMachineType)
            => MachineProfile.spreader?.settingsMachineType == settingMachineType;

        /// <summary>
        /// Returns the first entry whose type matches, or null when the list is absent or has no
        /// match.
        /// </summary>
        public BoundarySpreadSetting? ForBoundary(string type)
            => SpreadSetting.boundarySpreadSettings?.FirstOrDefault(x => x?.type == type);

        public BoundarySpreadSetting EnsureBoundary(string type)
        {
            // Returning the existing entry keeps one entry per type instead of adding duplicates.
            if (ForBoundary(type) is BoundarySpreadSetting found) return found;
            // The list is created only when the first boundary has to be added.
            if (SpreadSetting.boundarySpreadSettings == null) SpreadSetting.boundarySpreadSettings = new System.Collections.Generic.List<BoundarySpreadSetting>();
            var newBoundary = new BoundarySpreadSetting { type = type };
            SpreadSetting.boundarySpreadSettings.Add(newBoundary);
            return newBoundary;
        }

        /// <summary>
        /// Diary goes through static object.Equals, so two null diaries compare equal instead of
        /// throwing.
        /// </summary>
        public bool Equals(MappingInput other)
            => this.SpreadSetting.Equals(other.SpreadSetting) && Equals(this.Diary, other.Diary);
        public override bool Equals(object obj)
            => obj is MappingInput other && Equals(other);
        public override int GetHashCode()
            => HashCode.Combine(SpreadSetting, Diary);
        public static bool operator ==(MappingInput left, MappingInput right)
            => left.Equals(right);
        public static bool operator !=(MappingInput left, MappingInput right)
            => !left.Equals(right);
    }
}

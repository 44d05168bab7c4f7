/*
 * Bindable state for editing a diary, holding the machine profile, material, speed, spread value,
 * disc and working width. Setting the profile or the material also writes it into the diary, so
 * the diary must exist before either setter runs. The constructor either loads an existing diary,
 * optionally giving it a new identity, or creates a fresh diary named after today's long date.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common.UserDependencies;
using Prism.Mvvm;
using SpreaderToolbox.Models.UI.DisplayElements;

namespace SpreaderToolbox.Models.State
{
    public class DiaryState : BindableBase
    {
        /// <summary>
        /// The order matters here. The diary is assigned first because the profile and
        /// materialFavorite setters dereference _diary. The constructor also reads
        /// d.initialSpreadSetting without a null check.
        /// </summary>
        public DiaryState( Diary d = null, bool isNew = false)
        {
            if (d != null)
            {
                this.diary = d;
                this.profile = d.machineProfile;
                materialFavorite = d.materialFavorite;
                speed = d.workingSpeed;
                spreadValue = d.spreadVolumne;
                // Assigned to the backing field, so no change notification is raised. A null
                // workingWidth becomes 0.
                workingWidthElement = new DoubleDisplayElement
                {
                    Value = d.initialSpreadSetting.workingWidth ?? 0
                };
                // This goes through the disc setter, so a null disc leaves _disc unset.
                disc = d.initialSpreadSetting.disc;
                // Every load of an existing diary stamps its last usage, even if nothing is edited
                // afterwards.
                diary.lastUsage = DateTime.Now;
                // A new guid and a new creation time give the loaded diary a fresh identity. Its
                // content is kept.
                if (isNew)
                {   
                    diary.guid = Guid.NewGuid().ToString();
                    diary.createdAt = DateTime.Now;
                }
            }
            else
            {
                // In this branch the profile, material, disc, speed and working width all stay
                // null. The discs and WorkingWidthElements lists stay null in both branches.
                diary = new Diary
                {
                    createdAt = DateTime.Now,
                    lastUsage = DateTime.Now,
                    name = DateTime.Now.ToLongDateString(),
                    guid = Guid.NewGuid().ToString()
                };
            }
        }

        private Diary _diary;
        private MachineProfile _profile;
        private Disc _disc;
        private MaterialFavorite _materialFavorite;
        private double? _speed;
        private List<Disc> _discs;
        private double? _spreadValue;
        private List<IDisplayElement> workingWidthElements;
        private IDisplayElement workingWidthElement;

        public Diary diary
        {
            get => _diary;
            set => SetProperty(ref _diary, value);
        }

        public MachineProfile profile
        {
            get => _profile;
            // Writes into the diary even when SetProperty finds no change. It throws if _diary is
            // null.
            set
            {
                SetProperty(ref _profile, value);
                _diary.machineProfile = value;
            }
        }

        public Disc disc
        {
            get => _disc;
            set
            {
                // Null is ignored, so once a disc is set, this setter cannot clear it.
                if (value != null) SetProperty(ref _disc, value);
            }
        }

        public MaterialFavorite materialFavorite
        {
            get => _materialFavorite;
            // Like profile, this keeps the diary's materialFavorite in step with the state.
            set
            {
                SetProperty(ref _materialFavorite, value);
                _diary.materialFavorite = value;
            }
        }

        public double? speed
        {
            get => _speed;
            set => SetProperty(ref _speed, value);
        }

        public double? spreadValue
        {
            get => _spreadValue;
            set => SetProperty(ref _spreadValue, value);
        }

        public List<Disc> discs
        {
            get => _discs;
            set => SetProperty(ref _discs, value);
        }

        public List<IDisplayElement> WorkingWidthElements
        {
            get => workingWidthElements;
            set => SetProperty(ref workingWidthElements, value);
        }

        public IDisplayElement WorkingWidthElement
        {
            get => workingWidthElement;
            set => SetProperty(ref workingWidthElement, value);
        }
    }
}

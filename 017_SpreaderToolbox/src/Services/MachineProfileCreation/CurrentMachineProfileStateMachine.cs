/*
 * Keeps a step-by-step wizard for building a machine profile, storing a separate deep-cloned
 * snapshot of the profile for each step index and mapping the current index to one of five page
 * names. Callers move forward with NextStep, which stores the profile at the current step and
 * copies it into the next one, and move back with PreviousStep or ResetToStep, which drop the
 * snapshots of later steps. Every read and write goes through DeepClone, so callers only change
 * stored state by calling Update, SetProfile or NextStep.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Selviria.IoM.UIFramework.ViewModels;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Force.DeepCloner;
using LiteDB;
using Xamarin.Forms;

namespace SpreaderToolbox.Services.MachineProfileCreation
{
    public sealed class CurrentMachineProfileStateMachine : ICurrentMachineProfileStateMachine
    {
        /// <summary>
        /// Page names in wizard order; the current index selects one, and the count is the total
        /// shown by the step indicator.
        /// </summary>
        private static IReadOnlyList<string> _pages = new List<string>
        {
            "MachineProfileMachineTypePage",
            "MachineProfileSpreadDiscSelection",
            "MachineProfileWorkingWidthPage",
            "MachineProfileBoundarySpreadSystem",
            "MachineProfileFeaturesPage"
        };

        /// <summary>
        /// Profile snapshots keyed by step index, where the key 0 is the first page.
        /// </summary>
        private ConcurrentDictionary<int, MachineProfile> _machineProfiles = new ConcurrentDictionary<int, MachineProfile>();

        private int _currentIndex;

        public IStepIndicatorViewModel CreateStepIndicatorViewModel(string description)
        {
            // The step indicator is one-based, so index 0 is shown as step 1 of 5.
            return new StepIndicatorViewModel(description, _pages.Count, _currentIndex + 1);
        }

        public void Clear()
        {
            _currentIndex = 0;
            _machineProfiles.Clear();
            // Re-seeds step 0 so GetCurrentProfile has a profile to return right after a reset.
            _machineProfiles[0] = NewEmptyProfile();
        }

        public string ResetToStep(int step)
        {
            // A negative step, such as PreviousStep called on the first page, restarts the whole
            // wizard.
            if (step < 0)
            {
                Clear();
                return GetCurrentPage();
            }
            _currentIndex = step;
            // Removes the snapshots of every step after the target; for example, with keys 0 to 2
            // and step 1, the loop removes keys 3 and 2 and keeps 0 and 1.
            for (var i = _machineProfiles.Count; i > step; i--)
            {
                _machineProfiles.TryRemove(i, out _);
            }

            return GetCurrentPage();
        }

        public void Update(Action<MachineProfile> action)
        {
            // The action works on a clone, so its changes are only kept by the SetProfile call
            // that follows.
            MachineProfile profile = GetCurrentProfile();
            action.Invoke(profile);
            SetProfile(profile);
        }

        public MachineProfile GetCurrentProfile()
        {
            // Creates the step-0 profile on first use.
            if (_machineProfiles.Count == 0)
            {
                Clear();
            }

            if (_currentIndex >= _machineProfiles.Count)
            {
                throw new InvalidOperationException($"There is no profile ({_machineProfiles.Count} profiles) for index {_currentIndex}");
            }
            // Returns a copy, so changing the result does not change the stored snapshot.
            return _machineProfiles[_currentIndex].DeepClone();
        }

        public string NextStep(MachineProfile profile = null)
        {
            if (profile == null)
            {
                profile = GetCurrentProfile();
            }

            // Storing before and after the increment saves the profile as the final state of this
            // step and also as the starting state of the next one.
            SetProfile(profile);
            _currentIndex++;
            SetProfile(profile);
            return GetCurrentPage();
        }

        public string NextStep(Action<MachineProfile> action)
        {
            Update(action);

            // Passes a fresh clone of the updated profile, so the action's changes carry into the
            // next step.
            return NextStep(GetCurrentProfile());
        }

        public string PreviousStep()
        {
            return ResetToStep(_currentIndex - 1);
        }

        public void SetProfile(MachineProfile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException(nameof(profile));
            }
            // Stores a clone, so the caller can keep changing its own object without affecting the
            // snapshot.
            _machineProfiles[_currentIndex] = profile.DeepClone();
        }

        private string GetCurrentPage()
        {
            // Past the last page an empty string is returned, which tells the caller the wizard is
            // finished.
            if (_currentIndex >= _pages.Count)
            {
                return String.Empty;
            }
            return _pages[_currentIndex];
        }

        private static MachineProfile NewEmptyProfile()
        {
            return new MachineProfile
            {
                spreader = new Spreader()
            };
        }
    }
}

/*
 * Guides the user through building a spreader machine profile. It lists machine types, discs,
 * working widths, boundary spreading systems and features as selectable items, then writes the
 * user's picks back onto the profile's spreader configuration. Most lookups go through the machine
 * type model service, whose per-type set supplies the disc catalogue, the edit configuration that
 * decides which options are offered, and a default configuration. The boundary-system and feature
 * lists each have a Save method that reads back the same localized labels or numeric Value codes,
 * so each pair must change together. The boundary and feature methods catch every exception, send
 * a crash report with context keys, and return what they had built so far or the profile as it
 * stood. FinishProfileCreationProcess persists the finished profile and then records its id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using SpreaderToolbox.Core.Services;
using SpreaderToolbox.DependencyServices.ModelServiceInterfaces;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;
using SpreaderToolbox.Models.UI;
using SpreaderToolbox.Resx;
using Unit_Conversion.Enums;

namespace SpreaderToolbox.Services.MachineProfileCreation
{
    /// <summary>
    /// Holds no state of its own beyond the four injected services. The Save and Remove methods
    /// change the MachineProfile they are given in place and return that same instance.
    /// </summary>
    public sealed class MachineProfileService : IMachineProfileService
    {
        /// <summary>
        /// The report service receives the crash reports raised in the catch blocks, and the
        /// repository creates the finished profile. The machine type model service supplies the
        /// machine type lists and per-type sets, and the property service stores the id of a
        /// created profile.
        /// </summary>
        private readonly IReportService _reportService;
        private readonly IMachineProfileRepository _machineProfileRepository;
        private readonly IMachineTypeModelService _machineTypeModelService;
        private readonly IPropertyService _propertyService;

        public MachineProfileService(IReportService reportService, 
            IMachineProfileRepository machineProfileRepository, 
            IMachineTypeModelService machineTypeModelService,
            IPropertyService propertyService)
        {
            _reportService = reportService;
            _machineProfileRepository = machineProfileRepository;
            _machineTypeModelService = machineTypeModelService;
            _propertyService = propertyService;
        }

        /// <summary>
        /// Returns a fixed list of known spreader types, with any further types from the model
        /// service added in front of it.
        /// </summary>
        public async Task<ObservableCollection<SpreaderMachineType>> GetSpreaderMachineTypes()
        {
            // Several display types share another type's settings: ZG-TS and ZG-TX map to ZATS
            // settings, and ZGB Precis maps to ZAM. GetAvailableFeatures and the TS/TX checks rely
            // on these settings and type codes.
            var spreaderMachineTypes = new ObservableCollection<SpreaderMachineType>(new[]
                                        {
                                            new SpreaderMachineType{name = "ZA-TS", machineType = "ZATS", settingsMachineType = "ZATS"},
                                            new SpreaderMachineType{name = "ZG-TS", machineType = "ZGTS", settingsMachineType = "ZATS"},
                                            new SpreaderMachineType{name = "ZA-V", machineType = "ZAV", settingsMachineType = "ZAV"},
                                            new SpreaderMachineType{name = "ZA-M", machineType = "ZAM", settingsMachineType = "ZAM"},
                                            new SpreaderMachineType{name = "ZGB Precis", machineType = "ZGBP", settingsMachineType = "ZAM"},
                                            new SpreaderMachineType{name = "ZGB Drive", machineType = "ZGBD", settingsMachineType = "ZGB"},
                                            new SpreaderMachineType{name = "ZA-M Ultra", machineType = "ZAMU", settingsMachineType = "ZAMU"},
                                            new SpreaderMachineType{name = "ZGB Ultra", machineType = "ZGBU", settingsMachineType = "ZGBU"},
                                            new SpreaderMachineType{name = "ZA-X", machineType = "ZAX", settingsMachineType = "ZAX"},
                                            new SpreaderMachineType{name = "ZG-TX", machineType = "ZGTX", settingsMachineType = "ZATS"}
                                        });

            var machineTypes = await _machineTypeModelService.GetAllMachineTypes();

            foreach (var machineType in machineTypes)
            {
                // The type codes are compared with ordinal, case-sensitive string equality. A
                // service entry whose machineType is null compares as null, so it matches no fixed
                // entry and is added with null fields.
                if (!spreaderMachineTypes.Any(smt => smt.machineType.Equals(machineType.machineType?.type)))
                {
                    // Each unknown type goes to index 0, so the added types end up before the
                    // fixed list and in reverse of the service's order. A type's code also serves
                    // as its display name.
                    spreaderMachineTypes.Insert(0, new SpreaderMachineType
                    {
                        machineType = machineType.machineType?.type,
                        name = machineType.machineType?.type,
                        settingsMachineType = machineType.machineType?.settingsMachineType
                    });
                }
            }

            return spreaderMachineTypes;
        }

        /// <summary>
        /// Builds one CustomDiscItem per disc in the machine type's catalogue and marks the discs
        /// the profile already uses. The profile must have a spreader, or an ArgumentException is
        /// thrown before any lookup.
        /// </summary>
        public async Task<IEnumerable<CustomDiscItem>> GetAvailableSpreaderDiscs(MachineProfile profile, bool forceSync = false, CancellationToken cancellationToken = default)
        {
            if (profile.spreader == null)
                throw new ArgumentException(nameof(profile.spreader));

            try
            {
                var toReturn = new List<CustomDiscItem>();
                // forceSync and the cancellation token are passed through to the model service
                // lookup. Cancelling the lookup ends in the empty list returned from the catch
                // below.
                var machineTypeSet = await _machineTypeModelService.GetMachineTypeSet(profile.spreader.machineType, forceSync, cancellationToken).ConfigureAwait(false);

                // An unknown machine type, or one without a disc catalogue, yields an empty list
                // rather than an error.
                if (machineTypeSet == null || machineTypeSet.discs == null)
                {
                    return toReturn;
                }
                foreach (var disc in machineTypeSet.discs)
                {
                    // Discs are matched by name with ordinal equality. Entries in the profile that
                    // are null or have null names are skipped.
                    var pickedSpreaderDisc = profile.spreader.discs?.FirstOrDefault(ds => ds?.name != null && ds.name.Equals(disc?.name));
                    // A disc is picked if the profile already holds a disc with its name, or if
                    // the catalogue has exactly one disc. For example, a catalogue with only disc
                    // "A" marks "A" picked even when the profile has no discs yet.
                    var pickDisc = pickedSpreaderDisc != null || machineTypeSet?.discs.Count == 1;

                    toReturn.Add(new CustomDiscItem(disc)
                    {
                        isPicked = pickDisc
                    });
                }
                return toReturn;
            }
            catch (OperationCanceledException)
            {
                // Only cancellation is turned into an empty result here. Any other exception from
                // the lookup reaches the caller.
                return new List<CustomDiscItem>();
            }
        }

        /// <summary>
        /// Combines the working widths of every disc on the profile's spreader with the widths
        /// already stored on the profile, in the unit the profile uses. It expects profile.spreader
        /// and its discs list to be set.
        /// </summary>
        public IList<MachineProfileListViewItem> GetAvailableWorkingWidths(MachineProfile profile)
        {
            // get available working widths for selected disc
            List<double> spreaderDiscWidths;

            // unitType is matched case-insensitively against the enum names, so "metric" picks the
            // metre widths and "imperial" picks workingWidthsFoot. Discs without widths add
            // nothing, and Distinct removes widths that several discs share.
            if (string.Equals(profile.unitType, MeasurementSystem.METRIC.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                spreaderDiscWidths = profile.spreader.discs
                                             .SelectMany(d => d.workingWidths ?? Enumerable.Empty<double>())
                                             .Distinct()
                                             .ToList();
            }
            else if (string.Equals(profile.unitType, MeasurementSystem.IMPERIAL.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                spreaderDiscWidths = profile.spreader.discs
                                             .SelectMany(d => d.workingWidthsFoot ?? Enumerable.Empty<double>())
                                             .Distinct()
                                             .ToList();
            }
            else
            {
                // Any other unit string, including null, yields an empty list with no
                // maximum-coverage entry.
                return new ObservableCollection<MachineProfileListViewItem>();
            }

            var toReturn = new List<MachineProfileListViewItem>();

            // The maximum-area-coverage entry is offered only when the discs supply at least one
            // width. Its Value of -1 places it ahead of any width greater than -1 in the final
            // sort. Its selection comes from UseMaxWorkingWidth rather than from the stored
            // widths.
            if (spreaderDiscWidths.Count > 0)
            {
                toReturn.Add(new MachineProfileListViewItem
                {
                    Name = AppResources.MaximumAreaCoverage,
                    Value = -1,
                    IsInfoAvailable = true,
                    IsSelected = profile.UseMaxWorkingWidth
                });
            }

            foreach (var width in spreaderDiscWidths)
            {
                // A disc width is selected when the profile stores exactly the same double value.
                // A profile width with no missing profile list counts as not selected.
                bool isWorkingWidthAssignedToProfile = profile.workingWidths?.Any(ww => ww.Equals(width)) ?? false;

                toReturn.Add(new MachineProfileListViewItem
                {
                    Name = $"{width} {GetSelectedMeasurementUnit(profile)}",
                    Value = width,
                    IsSelected = isWorkingWidthAssignedToProfile
                });
            }

            //add manual width
            if (profile.workingWidths != null)
            {
                // Widths stored on the profile that no disc offers are added as selected entries,
                // so manually entered widths stay visible.
                foreach (var width in profile.workingWidths)
                {
                    if (!toReturn.Any(aw => aw.Value.Equals(width)))
                    {
                        toReturn.Add(new MachineProfileListViewItem
                        {
                            Name = $"{width} {GetSelectedMeasurementUnit(profile)}",
                            Value = width,
                            IsSelected = true
                        });
                    }
                }
            }

            // Sorting by Value puts the entries in ascending order. For example, discs offering 12
            // and 18 and 24 metres, with profile widths 18 and 21, give: max coverage (-1), 12, 18
            // selected, 21 selected, 24.
            return toReturn.OrderBy(w => w.Value).ToList();
        }

        /// <summary>
        /// Maps the profile's unit string to a localized unit label. The parse ignores case, METRIC
        /// gives metres and any other parsed value gives feet. A null or unparseable string gives
        /// an empty string, which leaves width names ending in a trailing space.
        /// </summary>
        public string GetSelectedMeasurementUnit(MachineProfile profile)
        {
            string unitType = profile.unitType;

            if (global::System.Enum.TryParse(unitType, true, out MeasurementSystem measurementSystem))
            {
                switch (measurementSystem)
                {
                    case MeasurementSystem.METRIC:
                        return AppResources.UnitMeter;
                    default:
                        return AppResources.UnitFoot;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Lists the boundary spreading systems the machine type allows, each flagged from the
        /// current configuration. One final entry is selected only when none of the others is.
        /// </summary>
        public async Task<IEnumerable<MachineProfileListViewItem>> GetBoundarySpreaderSystems(MachineProfile profile)
        {
            var toReturn = new List<MachineProfileListViewItem>();

            try
            {
                // A null profile or spreader throws at this point and is handled by the catch
                // block, which reports it and returns a single unselected "no system" entry.
                var machineTypeSet = await _machineTypeModelService.GetMachineTypeSet(profile.spreader.machineType);
                var editConfig = machineTypeSet?.machineType?.editConfiguration;
                bool nothingSelected = false;

                // Hydro is offered as a boundary system only for types whose code does not end in
                // TS or TX; for TS and TX types, GetAvailableFeatures offers it as a feature
                // instead. A null machine type makes both EndsWith checks null, so the condition
                // fails and hydro is not offered.
                if (editConfig?.hydro == true &&
                    profile.spreader.machineType?.EndsWith("TS") == false &&
                    profile.spreader.machineType?.EndsWith("TX") == false)
                {
                    var selected = profile.spreader.configuration?.hydro == true;

                    toReturn.Add(new MachineProfileListViewItem
                    {
                        Name = AppResources.Hydro,
                        IsInfoAvailable = true,
                        IsSelected = selected
                    });

                    // Despite its name, nothingSelected becomes true as soon as any listed system
                    // is selected. The final entry uses its negation.
                    nothingSelected = nothingSelected || selected;
                }

                if (editConfig?.limiter == true)
                {
                    var selected = profile.spreader.configuration?.limiter == true;

                    toReturn.Add(new MachineProfileListViewItem
                    {
                        Name = AppResources.Limiter,
                        IsInfoAvailable = true,
                        IsSelected = selected
                    });

                    nothingSelected = nothingSelected || selected;
                }

                if (editConfig?.borderSpreadDisc == true)
                {
                    var selected = profile.spreader.configuration?.borderSpreadDisc == true;

                    toReturn.Add(new MachineProfileListViewItem
                    {
                        Name = profile.spreader.machineType?.Equals("ZAX", StringComparison.OrdinalIgnoreCase) == true
                                ? AppResources.ZAXTeleQuick
                                : AppResources.BorderDisc,
                        IsInfoAvailable = true,
                        IsSelected = selected
                    });

                    nothingSelected = nothingSelected || selected;
                }

                // TS and TX types end the list with the fixed Auto TS / Click TS entry; every
                // other type ends with the localized "no system" entry. For example, a non-TS type
                // with only the limiter set gives Limiter selected and "no system" unselected.
                if (profile.spreader.machineType?.EndsWith("TS") == true || profile.spreader.machineType?.EndsWith("TX") == true)
                {
                    toReturn.Add(new MachineProfileListViewItem
                    {
                        Name = "Auto TS / Click TS",
                        IsInfoAvailable = true,
                        IsSelected = !nothingSelected
                    });
                }
                else
                {
                    toReturn.Add(
                    new MachineProfileListViewItem
                    {
                        Name = AppResources.NoSystemAvailable,
                        IsInfoAvailable = true,
                        IsSelected = !nothingSelected
                    });
                }
            }
            catch (Exception e)
            {
                // The report records which part of the profile was missing, or else its machine
                // and unit types. The exception_point key tells this catch apart from the other
                // catch blocks in the class.
                var information = new Dictionary<string, string>();

                if (profile == null)
                {
                    information.Add("current_machine_state", "null");
                }
                else if (profile.spreader == null)
                {
                    information.Add("current_machine_state_spreader", "null");
                }
                else
                {
                    information.Add("current_machine_type", profile.spreader.machineType);
                    information.Add("current_unit_type", profile.unitType);
                }
                information.Add("exception_point", "load_boundary");
                _reportService.SendCrashReport(e, information);
                // Entries added before the failure stay in the list, so the caller may get a
                // partial list ending in an unselected "no system" entry.
                toReturn.Add(
                    new MachineProfileListViewItem
                    {
                        Name = AppResources.NoSystemAvailable,
                        IsInfoAvailable = true,
                        IsSelected = false
                    });
            }

            return toReturn;
        }

        /// <summary>
        /// Writes one chosen boundary system into the spreader configuration by comparing the
        /// item's Name with the localized labels. The chosen flag is set and every other allowed
        /// flag is cleared.
        /// </summary>
        public async Task<MachineProfile> SaveBoundarySpreaderSystem(MachineProfile profile, MachineProfileListViewItem system)
        {
            try
            {
                var machineTypeSet = await _machineTypeModelService.GetMachineTypeSet(profile.spreader.machineType);
                var machineTypeConfig = machineTypeSet.machineType.editConfiguration;

                // A profile without a configuration takes the machine type's default
                // configuration. Its electronic slider setting is then cleared to null, leaving
                // that choice to SaveFeatures.
                if (profile.spreader.configuration == null)
                {
                    profile.spreader.configuration = machineTypeSet.machineType.defaultConfiguration;
                    profile.spreader.configuration.electronicSliderControl = null;
                }

                // Confidential machine types are never changed here, apart from receiving a
                // default configuration.
                if (machineTypeSet?.machineType?.confidential != true)
                {
                    if (machineTypeConfig.hydro == true &&
                        profile.spreader.machineType.EndsWith("TS") == false &&
                        profile.spreader.machineType.EndsWith("TX") == false)
                    {
                        // Each flag is true only when its own label was chosen. Picking the "no
                        // system" entry or the Auto TS / Click TS entry therefore clears every
                        // allowed flag.
                        profile.spreader.configuration.hydro = system.Name == AppResources.Hydro;
                    }

                    if (machineTypeConfig.limiter == true)
                    {
                        profile.spreader.configuration.limiter = system.Name == AppResources.Limiter;
                    }

                    if (machineTypeConfig.borderSpreadDisc == true)
                    {
                        profile.spreader.configuration.borderSpreadDisc =
                            system.Name == AppResources.BorderDisc || system.Name == AppResources.ZAXTeleQuick;
                    }
                }
            }
            catch (Exception e)
            {
                // After a failure the profile is returned with whatever changes were made before
                // it. The chosen system's name is added to the report.
                var information = new Dictionary<string, string>();

                if (profile.spreader == null)
                {
                    information.Add("current_machine_state_spreader", "null");
                }
                else
                {
                    information.Add("current_machine_type", profile?.spreader?.machineType);
                    information.Add("current_unit_type", profile?.unitType);
                }
                information.Add("selected_machine_boundary_system", system.Name);
                information.Add("exception_point", "save_boundary");
                _reportService.SendCrashReport(e, information);
            }

            return profile;
        }

        /// <summary>
        /// Clears the limiter, hydro and border disc flags together. A missing configuration is
        /// left as null, and the profile's spreader must be set.
        /// </summary>
        public MachineProfile RemoveBoundarySpreaderSystem(MachineProfile profile)
        {
            if (profile.spreader.configuration != null)
            {
                profile.spreader.configuration.limiter = false;
                profile.spreader.configuration.hydro = false;
                profile.spreader.configuration.borderSpreadDisc = false;
            }

            return profile;
        }

        /// <summary>
        /// Lists the optional features the machine type allows, each with a numeric Value code that
        /// SaveFeatures reads back. A machine type without an edit configuration yields an empty
        /// list.
        /// </summary>
        public async Task<IEnumerable<MachineProfileListViewItem>> GetAvailableFeatures(MachineProfile profile)
        {
            var toReturn = new List<MachineProfileListViewItem>();

            try
            {
                var machineTypeSet = await _machineTypeModelService.GetMachineTypeSet(profile.spreader?.machineType);
                var editConfig = machineTypeSet?.machineType?.editConfiguration;

                if (editConfig != null)
                {
                    // The manual slider entry (code 11) is offered only when settingsMachineType
                    // is set and is not ZATS, ignoring case. It is selected only when
                    // electronicSliderControl is explicitly false, not when it is null.
                    if (profile.spreader.settingsMachineType?.Equals("ZATS", StringComparison.OrdinalIgnoreCase) == false)
                    {
                        toReturn.Add(
                            new MachineProfileListViewItem
                            {
                                Name = AppResources.ManuelSlider,
                                Value = 11,
                                IsInfoAvailable = true,
                                IsSelected = profile.spreader.configuration?.electronicSliderControl == false
                            });
                    }

                    if (editConfig.bedSpreadDeflector == true)
                    {
                        toReturn.Add(
                            new MachineProfileListViewItem
                            {
                                Name = AppResources.BedSpreadDeflector,
                                Value = 5,
                                IsInfoAvailable = true,
                                IsSelected = profile.spreader.configuration?.bedSpreadDeflector == true
                            });
                    }

                    if (editConfig.borderSpreadDeflector == true)
                    {
                        // Types that share ZATS settings show the TS border label for the same
                        // code 6.
                        toReturn.Add(
                            new MachineProfileListViewItem
                            {
                                Name = string.Equals(profile.spreader.settingsMachineType, "ZATS", StringComparison.OrdinalIgnoreCase) 
                                        ? AppResources.BorderTS
                                        : AppResources.BorderSpreadDeflector,
                                Value = 6,
                                IsInfoAvailable = true,
                                IsSelected = profile.spreader?.configuration?.borderSpreadDeflector == true
                            });
                    }

                    if (editConfig.argusTwin == true)
                    {
                        toReturn.Add(
                                new MachineProfileListViewItem
                                {
                                    Name = AppResources.ArgusTwin,
                                    Value = 2,
                                    IsInfoAvailable = true,
                                    IsSelected = profile.spreader?.configuration?.argusTwin == true
                                });
                    }

                    if (editConfig.windControl == true)
                    {
                        toReturn.Add(
                                new MachineProfileListViewItem
                                {
                                    Name = AppResources.WindControl,
                                    Value = 3,
                                    IsInfoAvailable = true,
                                    IsSelected = profile.spreader?.configuration?.windControl == true
                                });
                    }

                    if (editConfig.weighCellSpreader == true)
                    {
                        toReturn.Add(
                            new MachineProfileListViewItem
                            {
                                Name = AppResources.WeightControl,
                                Value = 8,
                                IsInfoAvailable = true,
                                IsSelected = profile.spreader?.configuration?.weighCellSpreader == true
                            });
                    }

                    if (editConfig.flowControl == true)
                    {
                        toReturn.Add(
                            new MachineProfileListViewItem
                            {
                                Name = AppResources.FlowControl,
                                Value = 9,
                                IsInfoAvailable = true,
                                IsSelected = profile.spreader?.configuration?.flowControl == true
                            });
                    }

                    if (editConfig.bluetooth == true)
                    {
                        toReturn.Add(
                            new MachineProfileListViewItem
                            {
                                Name = AppResources.BluetoothText,
                                Value = 4,
                                IsInfoAvailable = true,
                                IsSelected = profile.spreader?.configuration?.bluetooth == true
                            });
                    }

                    if (editConfig.sectionControl == true)
                    {
                        toReturn.Add(
                            new MachineProfileListViewItem
                            {
                                Name = AppResources.SectionControl,
                                Value = 10,
                                IsInfoAvailable = true,
                                IsSelected = profile.spreader?.configuration?.sectionControl == true
                            });
                    }

                    // Hydraulic drive appears as a feature (code 1) only for TS and TX types, the
                    // counterpart of its exclusion in GetBoundarySpreaderSystems.
                    if (editConfig.hydro == true)
                    {
                        if (profile.spreader.machineType.EndsWith("TS") ||
                            profile.spreader.machineType.EndsWith("TX"))
                        {
                            toReturn.Add(
                            new MachineProfileListViewItem
                            {
                                Name = AppResources.HydraulicDrive,
                                Value = 1,
                                IsInfoAvailable = true,
                                IsSelected = profile.spreader?.configuration?.hydro == true
                            });
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure, the features added so far are still returned after the crash report
                // is sent.
                var information = new Dictionary<string, string>();

                if (profile == null)
                {
                    information.Add("current_machine_state", "null");
                }
                else if (profile.spreader == null)
                {
                    information.Add("current_machine_state_spreader", "null");
                }
                else
                {
                    information.Add("current_machine_type", profile.spreader.machineType);
                    information.Add("current_unit_type", profile.unitType);
                }
                information.Add("exception_point", "load_features");
                _reportService.SendCrashReport(e, information);
            }
            return toReturn;
        }

        /// <summary>
        /// Writes the chosen features back by their Value codes: a flag becomes true when any item
        /// in the list has its code, whatever that item's IsSelected says. It expects an existing
        /// configuration, which SaveBoundarySpreaderSystem supplies.
        /// </summary>
        public async Task<MachineProfile> SaveFeatures(MachineProfile profile, List<MachineProfileListViewItem> features)
        {
            try
            {
                var machineTypeSet = await _machineTypeModelService.GetMachineTypeSet(profile.spreader.machineType);
                var machineTypeConfig = machineTypeSet.machineType.editConfiguration;
                var hydraAvailable = machineTypeConfig.hydro == true;

                // Only types ending in TS or TX write hydro here.
                if (hydraAvailable == true && (profile.spreader.machineType.EndsWith("TS") || profile.spreader.machineType.EndsWith("TX")))
                {
                    profile.spreader.configuration.hydro = features.Any(f => (f.Value).Equals(1));
                }

                // The electronic slider is on unless the manual slider code 11 is present. The
                // checks that follow can switch it back on, so they must stay after this
                // assignment.
                if (features.Any(x => x.Value == 11))
                {
                    profile.spreader.configuration.electronicSliderControl = false;
                }
                else
                {
                    profile.spreader.configuration.electronicSliderControl = true;
                }

                //Always true, because it is always e-drive.
                if (profile.spreader.machineType.EndsWith("TS"))
                {
                    profile.spreader.configuration.electronicSliderControl = true;
                }

                // Each flag is written only when the edit configuration allows that feature, so
                // features the type does not offer keep their stored values.
                if (machineTypeConfig.weighCellSpreader == true)
                {
                    profile.spreader.configuration.weighCellSpreader = features.Any(f => (f.Value).Equals(8));

                    // A weigh-cell spreader forces the electronic slider on. For example, a list
                    // holding both 11 and 8 first sets the slider to false, and then sets it back
                    // to true here.
                    if (profile.spreader.configuration.weighCellSpreader == true)
                    {
                        profile.spreader.configuration.electronicSliderControl = true;
                    }
                }

                if (machineTypeConfig.argusTwin == true)
                {
                    profile.spreader.configuration.argusTwin = features.Any(f => (f.Value).Equals(2));
                }

                if (machineTypeConfig.windControl == true)
                {
                    profile.spreader.configuration.windControl = features.Any(f => (f.Value).Equals(3));
                }

                if (machineTypeConfig.bluetooth == true)
                {
                    profile.spreader.configuration.bluetooth = features.Any(f => (f.Value).Equals(4));
                }

                if (machineTypeConfig.bedSpreadDeflector == true)
                {
                    profile.spreader.configuration.bedSpreadDeflector = features.Any(f => (f.Value).Equals(5));
                }

                if (machineTypeConfig.borderSpreadDeflector == true)
                {
                    profile.spreader.configuration.borderSpreadDeflector = features.Any(f => (f.Value).Equals(6));
                }

                if (machineTypeConfig.flowControl == true)
                {
                    profile.spreader.configuration.flowControl = features.Any(f => (f.Value).Equals(9));
                }

                // Code 7 is read here for ArgusXT, although GetAvailableFeatures builds no item
                // with that code.
                if (machineTypeConfig.argusXt == true)
                {
                    profile.spreader.configuration.argusXt = features.Any(f => (f.Value).Equals(7));
                }

                if (machineTypeConfig.sectionControl == true)
                {
                    profile.spreader.configuration.sectionControl = features.Any(f => (f.Value).Equals(10));
                }
            }
            catch (Exception e)
            {
                var information = new Dictionary<string, string>();

                if (profile.spreader == null)
                {
                    information.Add("current_machine_state_spreader", "null");
                }
                else
                {
                    information.Add("current_machine_type", profile.spreader.machineType);
                    information.Add("current_unit_type", profile.unitType);
                }

                var selectedFeatures = "";
                // The feature names are joined in their own try block, so a failure while listing
                // them, such as a null list, still sends the report with an empty string.
                try
                {
                    selectedFeatures = string.Join(",", features.Select(x => x.Name).ToArray());
                }
                catch { }

                information.Add("selected_machine_features", selectedFeatures);
                information.Add("exception_point", "save_features");
                _reportService.SendCrashReport(e, information);
            }

            return profile;
        }

        /// <summary>
        /// Persists the profile through the repository and returns the saved instance, not the
        /// argument. A null result raises InvalidOperationException before anything is stored.
        /// </summary>
        public async Task<MachineProfile> FinishProfileCreationProcess(MachineProfile profile)
        {
            var saveProfile = await _machineProfileRepository.CreateProfile(profile).ConfigureAwait(false);

            if (saveProfile == null)
            {
                throw new InvalidOperationException("The saved profile was null!");
            }

            // The property service records the saved profile's id only after creation succeeds, so
            // it never gets an id for a profile that was not created.
            await _propertyService.StoreProfiles(saveProfile.id);
            return saveProfile;
        }

        /// <summary>
        /// Builds the localized labels of the features switched on in the configuration, in a fixed
        /// order. A missing configuration makes every check false and yields an empty list.
        /// </summary>
        public IEnumerable<string> GetSelectedFeatures(MachineProfile profile)
        {
            var toReturn = new List<string>();

            try
            {
                // As in GetAvailableFeatures, only an explicit false counts as the manual slider;
                // null does not.
                if (profile.spreader.configuration?.electronicSliderControl == false)
                {
                    toReturn.Add(AppResources.ManuelSlider);
                }

                if (profile.spreader.configuration?.hydro == true)
                {
                    // Hydro is listed as a feature only for TS and TX types, matching where
                    // SaveFeatures writes it.
                    if (profile.spreader.machineType?.EndsWith("TS") == true || profile.spreader.machineType?.EndsWith("TX") == true)
                    {
                        toReturn.Add(AppResources.Hydro);
                    }
                }

                if (profile.spreader.configuration?.weighCellSpreader == true)
                {
                    toReturn.Add(AppResources.WeightControl);
                }

                if (profile.spreader.configuration?.argusTwin == true)
                {
                    toReturn.Add(AppResources.ArgusTwin);
                }

                if (profile.spreader.configuration?.windControl == true)
                {
                    toReturn.Add(AppResources.WindControl);
                }

                if (profile.spreader.configuration?.bluetooth == true)
                {
                    toReturn.Add(AppResources.BluetoothText);
                }

                if (profile.spreader.configuration?.bedSpreadDeflector == true)
                {
                    toReturn.Add(AppResources.BedSpreadDeflector);
                }

                if (profile.spreader.configuration?.borderSpreadDeflector == true)
                {
                    // This list uses the general border deflector label for every type, while
                    // GetAvailableFeatures shows the TS label for ZATS settings.
                    toReturn.Add(AppResources.BorderSpreadDeflector);
                }

                if (profile.spreader.configuration?.argusXt == true)
                {
                    toReturn.Add(AppResources.ArgusXT);
                }

                if (profile.spreader.configuration?.flowControl == true)
                {
                    toReturn.Add(AppResources.FlowControl);
                }

                if (profile.spreader.configuration?.sectionControl == true)
                {
                    toReturn.Add(AppResources.SectionControl);
                }
            }
            catch (Exception e)
            {
                // A null profile or spreader ends up here. The labels collected before the failure
                // are still returned after the report is sent.
                var information = new Dictionary<string, string>();

                if (profile == null)
                {
                    information.Add("current_machine_state", "null");
                }
                else if (profile.spreader == null)
                {
                    information.Add("current_machine_state_spreader", "null");
                }
                else
                {
                    information.Add("current_machine_type", profile?.spreader?.machineType);
                    information.Add("current_unit_type", profile?.unitType);
                }
                information.Add("exception_point", "get_selected_features");
                _reportService.SendCrashReport(e, information);
            }
            return toReturn;
        }
    }
}

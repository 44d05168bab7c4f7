using System;
using System.Text.RegularExpressions;

namespace SpreaderToolbox.Synchronization.Models
{
    /// <summary>
    /// Provides constants for known content group identifiers
    /// </summary>
    public static class ContentGroup
    {
        /// <summary>
        /// Identifiers have the form "{id}_{postfix}". For example, GetMachineProfile("42") gives
        /// "42_machineProfile".
        /// </summary>
        private const string POSTFIX_SEPARATOR = "_";
        private const string MACHINE_PROFILE_POSTFIX = "machineProfile";
        private const string APP_FILTER_ELEMENT_POSTFIX = "appFilterElement";
        private const string DIARY_POSTFIX = "diary";

        /// <summary>
        /// Identifies data that doesn't need any specific profile by which is loaded with every sync
        /// </summary>
        public static Identifiable Basic => new("basic");

        /// <summary>
        /// Identifies data that is loaded after a daily check
        /// </summary>
        public static Identifiable DailyCheck => new("dailycheck");

        /// <summary>
        /// Identifies data that is loaded after a spread table language update
        /// </summary>
        public static Identifiable SpreadTableCountries => new("spreadtablelanguages");

        /// <summary>
        /// Returns an identifier for a machine profile; sync a <see cref="Dtos.MachineProfileSynchronizationPackage" /> for this
        /// </summary>
        /// <param name="id">GlobalId of the machine profile to synchronize</param>
        public static Identifiable GetMachineProfile(string id) => new(FormattableString.Invariant($"{id}{POSTFIX_SEPARATOR}{MACHINE_PROFILE_POSTFIX}"));

        /// <summary>
        /// Returns an identifier for an app filter element; sync a <see cref="Dtos.UniqueAppFilterElementGetSynchronizationPackage" /> for this
        /// </summary>
        /// <param name="id">GlobalId of the app filter element to synchronize</param>
        public static Identifiable GetAppFilterElement(string id) => new(FormattableString.Invariant($"{id}{POSTFIX_SEPARATOR}{APP_FILTER_ELEMENT_POSTFIX}"));

        /// <summary>
        /// Returns an identifier for a diary; sync a <see cref="Dtos.DiarySynchronizationPackage" /> for this
        /// </summary>
        /// <param name="id">GlobalId of the diary to synchronize</param>
        public static Identifiable GetDiary(string id) => new(FormattableString.Invariant($"{id}{POSTFIX_SEPARATOR}{DIARY_POSTFIX}"));

        /// <summary>
        /// Returns whether the identifier is for a machine profile
        /// </summary>
        /// <param name="identifiable">Identifier to check</param>
        /// <returns>True if identifier is a machine profile</returns>
        public static bool IsMachineProfile(Identifiable identifiable) => Is(MACHINE_PROFILE_POSTFIX, identifiable);

        /// <summary>
        /// Returns whether the identifier is for an app filter element
        /// </summary>
        /// <param name="identifiable">Identifier to check</param>
        /// <returns>True if identifier is an app filter element</returns>
        public static bool IsAppFilterElement(Identifiable identifiable) => Is(APP_FILTER_ELEMENT_POSTFIX, identifiable);

        /// <summary>
        /// Returns whether the identifier is for a diary
        /// </summary>
        /// <param name="identifiable">Identifier to check</param>
        /// <returns>True if identifier is a diary</returns>
        public static bool IsDiary(Identifiable identifiable) => Is(DIARY_POSTFIX, identifiable);

        private static bool Is(string postfix, Identifiable identifiable)
        {
            // An id that itself contains "_" splits into more than two parts, so it is never
            // recognised as any kind; "a_b_diary" gives false.
            string[] split = identifiable.Id.Split(POSTFIX_SEPARATOR);
            if (split.Length != 2)
            {
                return false;
            }
            // The postfix match is ordinal and case-sensitive, and a blank id part is rejected.
            return !string.IsNullOrWhiteSpace(split[0]) && postfix.Equals(split[1], StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns the id of the machine profile content group
        /// </summary>
        /// <param name="identifiable">Content group identifier to use</param>
        /// <returns>The preceding id</returns>
        public static string GetMachineProfileId(Identifiable identifiable)
        {
            // Removes every occurrence of "_machineProfile" as a regex pattern. Returns an empty
            // string if the identifier is not a machine profile.
            return IsMachineProfile(identifiable) ? Regex.Replace(identifiable.Id, $"{POSTFIX_SEPARATOR}{MACHINE_PROFILE_POSTFIX}", string.Empty) : string.Empty;
        }

        /// <summary>
        /// Returns the id of the diary content group
        /// </summary>
        /// <param name="identifiable">Content group identifier to use</param>
        /// <returns>The preceding id</returns>
        public static string GetDiaryId(Identifiable identifiable)
        {
            // Same rule for diaries: "7_diary" gives "7", and a non-diary gives an empty string.
            return IsDiary(identifiable) ? Regex.Replace(identifiable.Id, $"{POSTFIX_SEPARATOR}{DIARY_POSTFIX}", string.Empty) : string.Empty;
        }
    }
}

/*
 * Compares notes by value: identical references are equal, while nulls and differing runtime types
 * are not. Otherwise, all text fields must match case-insensitively under the invariant culture,
 * the date must match with ==, and the attachment must match under DbRefEqualityComparer.
 * GetHashCode mixes the same fields with matching comparers, so comments "Hello" and "HELLO" hash
 * alike.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Common;

namespace SpreaderToolbox.EqualityComparer
{
    /// <summary>
    /// Gleichheits-Vergleicher, der lediglich die logische Gleichheit vergleicht.
    /// </summary>
    public sealed class NoteEqualityComparer : IEqualityComparer<Note>
    {
        #region Public Methods and Operators

        public bool Equals(Note x, Note y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            if (x.GetType() != y.GetType()) return false;
            // Because comment and translation are compared ignoring case, notes whose text differs
            // only in letter case count as the same note.
            return string.Equals(x.author, y.author, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.comment, y.comment, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.sourceLanguage, y.sourceLanguage, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.destinationLanguage, y.destinationLanguage, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.translatedComment, y.translatedComment, StringComparison.InvariantCultureIgnoreCase) && x.date == y.date && string.Equals(x.title, y.title, StringComparison.InvariantCultureIgnoreCase) && string.Equals(x.fileStoreId, y.fileStoreId, StringComparison.InvariantCultureIgnoreCase) && new DbRefEqualityComparer().Equals(x.attachment, y.attachment);
        }

        public int GetHashCode(Note obj)
        {
            HashCode hashCode = new HashCode();
            // A null obj throws on this first field access, while null string fields add 0.
            hashCode.Add(obj.author, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.comment, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.sourceLanguage, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.destinationLanguage, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.translatedComment, StringComparer.InvariantCultureIgnoreCase);
            // The date uses its default hash, matching the plain == comparison in Equals.
            hashCode.Add(obj.date);
            hashCode.Add(obj.title, StringComparer.InvariantCultureIgnoreCase);
            hashCode.Add(obj.fileStoreId, StringComparer.InvariantCultureIgnoreCase);
            // A null attachment adds 0; otherwise DbRefEqualityComparer hashes it, consistent with
            // the attachment check in Equals.
            hashCode.Add(obj.attachment, new DbRefEqualityComparer());
            return hashCode.ToHashCode();
        }

        #endregion Public Methods and Operators
    }
}

/*
 * Exception for a product property whose value is missing or invalid; it carries the offending
 * property's name. The static Create helpers throw it directly and supply a default message when
 * none is given.
 */
using System;
using System.Linq.Expressions;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor;

namespace SpreaderToolbox.ProductDatabase
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class InvalidPropertyException : Exception
    {
        public string Name { get; }

        public InvalidPropertyException(string name)
        {
            Name = name;
        }

        public InvalidPropertyException(string name, string message)
            : base(message)
        {
            Name = name;
        }

        /// <summary>
        /// Throws rather than returns. The return type lets call sites write it as a throw
        /// expression, so the compiler treats that path as ending.
        /// </summary>
        public static InvalidPropertyException Create(string name, string? message = null)
            => throw new InvalidPropertyException(name, message ?? $"The value for property {name} is missing or invalid");

        /// <summary>
        /// The name is the lambda body's text, so s =&gt; s.Foo yields "s.Foo".
        /// </summary>
        public static InvalidPropertyException Create<T>(Expression<Func<SpreadSetting, T>> name, string? message = null)
            => Create(name.Body.ToString(), message);
    }
}

using System;

namespace Zenvabex.Util
{
    /// <summary>
    /// Delegate that will be called on when parsing options with the help option.
    /// <para><typeparamref name="TKey"/>: The shortname of the option.</para>
    /// <para><typeparamref name="TValue"/>: The description list for the option.</para>
    /// </summary>
    /// <param name="key">The shortname for the option.</param>
    /// <param name="value">The description for the option.</param>
    public delegate void OptionAction<TKey, TValue>(TKey key, TValue value);
}

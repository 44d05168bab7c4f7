/*
 * Static helpers for Prism navigation parameters: one merges several parameter sets, and extension
 * methods read, add, replace or remove single entries. When the key is present, the replace and
 * remove helpers build a new NavigationParameters instance. The add path changes and returns the
 * caller's own instance, so callers should always keep the returned object.
 */
using System.Collections.Generic;

using Prism.Navigation;


namespace SpreaderToolbox.Services.System {
   
    public static class NavigationParameterService
    {
        /// <summary>
        /// Key read and written by the navigation-parent helpers below.
        /// </summary>
        private static readonly string navigation_parent_key = "nav_parent";
        private static readonly string navigation_histo_key = "nav_histo";

        /**
         * Es wird versucht so viele navigationParameter wie möglich zusammenzuführen, dabei gewinnt aber der erste NavigationParameter (falls es Keys gibt die bereits vorhanden sind)
         **/
        public static INavigationParameters ParameterFusion(List<INavigationParameters> parameters)
        {
            // Merging [{a:1}, null, {a:2, b:3}] gives {a:1, b:3}; null entries are skipped and an
            // empty list yields an empty set.
            NavigationParameters parameter = new NavigationParameters();
            foreach (INavigationParameters param in parameters)
            {
                if (param != null)
                {
                    foreach (var key in param.Keys)
                    {
                        if (!parameter.ContainsKey(key))
                        {
                            parameter.Add(key, param[key]);
                        }
                    }
                }
            }
            return parameter;
        }

        /// <summary>
        /// When name exists, a copy is built that keeps every other key in the original order and
        /// puts the new value in place. Otherwise the entry is appended to the passed instance
        /// itself.
        /// </summary>
        public static INavigationParameters AddOrUpdateParameter(this INavigationParameters parameters, string name, object value)
        {
            if (parameters.ContainsKey(name))
            {
                NavigationParameters parameter = new NavigationParameters();
                foreach (var key in parameters.Keys)
                {
                    if (key.Equals(name))
                    {
                        parameter.Add(key, value);
                    }
                    else
                    {
                        parameter.Add(key, parameters[key]);
                    }
                }
                return parameter;
            }
            else
            {
                parameters.Add(name, value);
            }
            return parameters;
        }

        public static INavigationParameters AddOrUpdateNavigationParent(this INavigationParameters parameters, string value)
        {
            if (parameters.ContainsKey(navigation_parent_key))
            {
                NavigationParameters parameter = new NavigationParameters();
                foreach (var key in parameters.Keys)
                {
                    if (key.Equals(navigation_parent_key))
                    {
                        parameter.Add(key, value);
                    }
                    else
                    {
                        parameter.Add(key, parameters[key]);
                    }
                }
                return parameter;
            }
            else
            {
                // The literal matches navigation_parent_key, so GetNavigationParent finds this
                // entry.
                parameters.Add("nav_parent", value);
            }
            return parameters;
        }

        /// <summary>
        /// Returns an empty string when the key is missing, and null when the stored value is not a
        /// string.
        /// </summary>
        public static string GetNavigationParent(this INavigationParameters parameters)
        {
            if (parameters.ContainsKey(navigation_parent_key))
            {
                return parameters[navigation_parent_key] as string;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Returns null both when the key is missing and when it is stored with a null value.
        /// </summary>
        public static object GetSpecificValue(this INavigationParameters parameters, string name)
        {
            if (parameters.ContainsKey(name))
            {
				return parameters[name];
            }else
			{
				return null;
			}
        }

		/// <summary>
		/// Returns a filtered copy when the key exists and the untouched original otherwise.
		/// </summary>
		public static INavigationParameters DeleteNavigationParameter(this INavigationParameters parameters, string name)
		{
			if (parameters.ContainsKey(name))
			{
                NavigationParameters parameter = new NavigationParameters();
                foreach (var key in parameters.Keys)
                {
                    if (!key.Equals(name))
                    {
                        parameter.Add(key, parameters[key]);
                    }
                }
                return parameter;
			}
			else
			{
				return parameters;
			}
		}
    }
	
	
}

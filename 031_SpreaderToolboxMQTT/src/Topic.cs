/*
 * Maps between topic objects and slash-separated MQTT topic strings by reflection. Each type's
 * Pattern is split on "/" into levels. A braced level such as {DiaryIdentifier} binds to the
 * public property of that name, and any other level is a literal. Format reads each level's value
 * and joins them with "/". TryParse creates a fresh topic, compares the literals and writes the
 * variable parts into the bound properties.
 */
using System;
using System.Linq;
using System.Reflection;

namespace SpreaderToolbox.MQTT
{
    public static class Topic
    {
        private const string VARIABLE_LEADING = "{";
        private const string VARIABLE_TRAILING = "}";

        public static bool TryParse<T>(string input, out T topic) where T : ITopic, new()
        {
            // The topic is assigned before any check, so on false the caller still gets an
            // instance, possibly with some variables already set.
            topic = new T();
            var levels = ParseLevels(topic);
            var parts = Split(input);

            // "spreader/s1/diary/d7" has four parts against the five levels of DiaryStateTopic, so
            // it fails here.
            if (levels.Length != parts.Length)
            {
                return false;
            }

            for (var i = 0; i < levels.Length; i++)
            {
                // For "spreader/s1/diary/d7/state", levels 1 and 3 take "s1" and "d7", and every
                // literal level must equal its part.
                if (levels[i].IsVariable)
                {
                    levels[i].SetValue(parts[i]);
                }
                else if (levels[i].GetValue() != parts[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Properties are looked up on the type argument T, so callers pass the concrete topic
        /// type; the ToString overrides do this by passing this.
        /// </summary>
        public static string Format<T>(T topic) where T : ITopic
        {
            var parts = ParseLevels(topic)
                .Select(x => x.GetValue())
                .ToArray();

            return string.Join("/", parts);
        }

        private static string[] Split(string input)
            => input.Split("/", StringSplitOptions.RemoveEmptyEntries);

        private static Level[] ParseLevels<T>(T topic) where T : ITopic
            => Split(topic.Pattern)
                .Select(part => ParseVariableLevel(part, topic))
                .ToArray();

        private static Level ParseVariableLevel<T>(string name, T topic) where T : ITopic
        {
            if (!name.StartsWith(VARIABLE_LEADING) || !name.EndsWith(VARIABLE_TRAILING))
            {
                return new Level(name);
            }

            // The range strips the braces, turning "{DiaryIdentifier}" into "DiaryIdentifier".
            var property = ReflectProperty<T>(name[VARIABLE_LEADING.Length..^VARIABLE_TRAILING.Length]);

            return new Level(topic, property);
        }

        private static PropertyInfo ReflectProperty<T>(string name) where T : ITopic
        {
            var type = typeof(T);
            // GetProperty(string) searches public properties only, so a non-public property is
            // reported as missing.
            var property = type.GetProperty(name);

            if (property is null)
            {
                throw new IncorrectImplementationException(
                    $"{type.FullName} has invalid pattern: Can't find property '{name}'"
                );
            }

            if (!property.CanRead || !property.GetMethod.IsPublic)
            {
                throw new IncorrectImplementationException(
                    $"{type.FullName} has invalid pattern: Property '{name}' is not readable"
                );
            }

            // Setters are required even when only formatting, because Format and TryParse both
            // build their levels through ParseLevels.
            if (!property.CanWrite || !property.SetMethod.IsPublic)
            {
                throw new IncorrectImplementationException(
                    $"{type.FullName} has invalid pattern: Property '{name}' is not writable"
                );
            }

            return property;
        }
    }
}

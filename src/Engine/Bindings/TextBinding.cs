/*
 * Builds the text of a UI Text component from a serialized description made of a binding type, a
 * localization key and a list of source property names. TextMaker.makeText turns the description
 * into a string: it looks up localized strings, fills them with property values, or prints a value
 * directly. TextBinding calls it on start, when a listed property changes, and when the active
 * language changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Engine.Bindings
{
    [Serializable]
    public class TextBindigDesc
    {
        public TextBindingType bindingType;
        public string stringId;
        /// <summary>
        /// Most modes read only the first name; formattedText uses all of them in order.
        /// </summary>
        public string[] valuePropertyName;
    }

    public static class TextMaker
    {
        public static string makeText(TextBindigDesc desc, Localization.ILocalization localization, object sourceObject)
        {
            switch (desc.bindingType)
            {
                case TextBindingType.simpleText:
                    {
                        return localization[desc.stringId];
                    }

                case TextBindingType.formattedText:
                    {
                        return createFormattedText(desc, localization, sourceObject);
                    }

                // The lookup key itself is built from the value. Example: stringId KEY_{0} with a
                // value of 3 looks up KEY_3.
                case TextBindingType.formattedKey:
                    {
                        var id = createFormattedKey(desc, sourceObject);
                        return localization[id];
                    }

                case TextBindingType.valueAsString:
                    {
                        return getObjectValue(desc, sourceObject);
                    }

                case TextBindingType.localeTextPlusValue:
                    {
                        return localization[desc.stringId] + getObjectValue(desc, sourceObject);
                    }

                case TextBindingType.localeTextReplaceValue:
                    {
                        // Every %VALUE% marker in the localized string is replaced with the
                        // value's text.
                        return localization[desc.stringId].Replace("%VALUE%", getObjectValue(desc, sourceObject));
                    }

                default:
                    // A binding type without a case throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static string createFormattedKey(TextBindigDesc desc, object sourceObject)
        {
            var num = BindingHelper.getData(sourceObject, desc.valuePropertyName[0]);

            return string.Format(desc.stringId, num);
        }

        private static string getObjectValue(TextBindigDesc desc, object sourceObject)
        {
            var data = BindingHelper.getData(sourceObject, desc.valuePropertyName[0]);

            var stringData = data as string;
            // A string passes through unchanged; any other value uses ToString, so a null property
            // value throws here.
            return stringData ?? data.ToString();
        }

        private static string createFormattedText(TextBindigDesc desc, Localization.ILocalization localization, object sourceObject)
        {
            var format = localization[desc.stringId];
            // No names, or a null list, returns the localized format as it is. One name passes a
            // single argument. More names fill an argument array in order, matching {0}, {1} and
            // so on.
            var n = desc.valuePropertyName != null ? desc.valuePropertyName.Length : 0;

            switch (n)
            {
                case 0:
                    {
                        return format;
                    }
                case 1:
                    {
                        var val = BindingHelper.getData(sourceObject, desc.valuePropertyName[0]);
                        return String.Format(format, val);
                    }
                default:
                    {
                        var fields = new object[n];
                        for (int i = 0; i < n; ++i)
                        {
                            fields[i] = BindingHelper.getData(sourceObject, desc.valuePropertyName[i]);
                        }

                        return String.Format(format, fields);
                    }
            }
        }
    }

    public class TextBinding : UIBinding<Text>
    {
        public TextBindigDesc bindingDesc;

        [Inject]
        private Localization.ILocalization _localization;

        protected override bool needToUpdate(string field)
        {
            // Only fields named in valuePropertyName trigger a rebuild; Array.FindIndex needs a
            // non-null array, even for simpleText descriptions.
            return Array.FindIndex(bindingDesc.valuePropertyName, x => x == field) >= 0;
        }

        protected override void applyBinding()
        {
            _component.text = TextMaker.makeText(bindingDesc, _localization, _sourceObject);
        }

        /// <summary>
        /// Rebuilds the text so localized strings follow the new language.
        /// </summary>
        protected override void languageChanged()
        {
            applyBinding();
        }
    }
}

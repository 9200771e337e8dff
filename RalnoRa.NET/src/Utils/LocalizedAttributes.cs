using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using RalnoRa.Utils.Localization;

namespace RalnoRa.Utils
{
    /// <summary>
    /// Text given to an attribute either as a phrase id or as literal text. A phrase id is
    /// translated each time it is read, so a language change shows at once; literal text (and a
    /// string that is not a number) is returned as written.
    /// </summary>
    internal struct LocalizedText
    {
        private readonly int _phraseId;
        private readonly string _text;

        public LocalizedText(int phraseId)
        {
            _phraseId = phraseId;
            _text = null;
        }

        public LocalizedText(string text)
        {
            _phraseId = 0;
            _text = text;
        }

        public int PhraseId { get { return _phraseId; } }

        public string Text
        {
            get
            {
                if (_text != null)
                {
                    int id;
                    return int.TryParse(_text, out id) ? Language.Translate(id) : _text;
                }
                return Language.Translate(_phraseId);
            }
        }
    }

    /// <summary>
    /// Column caption of a property, by phrase id or literal text. It is a DisplayNameAttribute,
    /// so property grids and TypeDescriptor see the translated caption too.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Event, AllowMultiple = false)]
    public class DisplayNameLocalizedAttribute : DisplayNameAttribute
    {
        private readonly LocalizedText _text;
        private readonly string[] _args;

        public DisplayNameLocalizedAttribute(int phraseId)
        {
            _text = new LocalizedText(phraseId);
        }

        /// <summary>
        /// A phrase with arguments: DisplayNameLocalized(id, "1") fills the phrase's {0} with "1"
        /// (e.g. "Price {0}" gives "Price 1"). Null or no arguments give the plain phrase.
        /// </summary>
        public DisplayNameLocalizedAttribute(int phraseId, params string[] args)
        {
            _text = new LocalizedText(phraseId);
            _args = args;
        }

        public DisplayNameLocalizedAttribute(string text)
        {
            _text = new LocalizedText(text);
        }

        /// <summary>
        /// A text (or phrase key) with arguments for its {0}, {1}...: a number is translated as a
        /// phrase with the arguments, other text is formatted with them.
        /// </summary>
        public DisplayNameLocalizedAttribute(string text, params string[] args)
        {
            int phraseId;
            _text = text != null && int.TryParse(text, out phraseId) ? new LocalizedText(phraseId) : new LocalizedText(text);
            _args = args;
        }

        public int PhraseId { get { return _text.PhraseId; } }

        public override string DisplayName
        {
            get
            {
                if (_args == null || _args.Length == 0)
                    return _text.Text;
                if (_text.PhraseId != 0)
                    return Language.Translate(_text.PhraseId, _args);
                try
                {
                    return string.Format(_text.Text, _args);
                }
                catch (FormatException)
                {
                    return _text.Text;
                }
            }
        }
    }

    /// <summary>
    /// Caption shown for a property in a property grid (settings views), by phrase id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class PropertyGridDisplayNameLocalizedAttribute : DisplayNameAttribute
    {
        private readonly LocalizedText _text;

        public PropertyGridDisplayNameLocalizedAttribute(int phraseId)
        {
            _text = new LocalizedText(phraseId);
        }

        public int PhraseId { get { return _text.PhraseId; } }

        public override string DisplayName { get { return _text.Text; } }
    }

    /// <summary>
    /// Property grid category, by phrase id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class CategoryLocalizedAttribute : CategoryAttribute
    {
        private readonly int _phraseId;

        public CategoryLocalizedAttribute(int phraseId) : base(phraseId.ToString())
        {
            _phraseId = phraseId;
        }

        public int PhraseId { get { return _phraseId; } }

        protected override string GetLocalizedString(string value)
        {
            return Language.Translate(_phraseId);
        }
    }

    /// <summary>
    /// Name of an entity or report class: the singular and, when given, the plural phrase.
    /// Without a plural phrase the plural name is the singular one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
    public class ClassTranslationAttribute : Attribute
    {
        private readonly LocalizedText _text;
        private readonly LocalizedText _pluralText;

        public ClassTranslationAttribute(int phraseId)
        {
            _text = new LocalizedText(phraseId);
            _pluralText = _text;
        }

        public ClassTranslationAttribute(int phraseId, int pluralPhraseId)
        {
            _text = new LocalizedText(phraseId);
            _pluralText = new LocalizedText(pluralPhraseId);
        }

        public ClassTranslationAttribute(string text)
        {
            _text = new LocalizedText(text);
            _pluralText = _text;
        }

        public ClassTranslationAttribute(string text, string pluralText)
        {
            _text = new LocalizedText(text);
            _pluralText = new LocalizedText(pluralText);
        }

        public int PhraseId { get { return _text.PhraseId; } }

        public int PluralPhraseId { get { return _pluralText.PhraseId; } }

        public string DisplayName { get { return _text.Text; } }

        public string PluralDisplayName { get { return _pluralText.Text; } }
    }

    /// <summary>
    /// Label of an enum member, by phrase id or literal text. Read by EnumTypeConverter and
    /// Extensions.GetEnumDisplayName.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumDisplayNameAttribute : Attribute
    {
        private readonly LocalizedText _text;

        public EnumDisplayNameAttribute(int phraseId)
        {
            _text = new LocalizedText(phraseId);
        }

        public EnumDisplayNameAttribute(string text)
        {
            _text = new LocalizedText(text);
        }

        public int PhraseId { get { return _text.PhraseId; } }

        public string DisplayName { get { return _text.Text; } }
    }

    /// <summary>
    /// Longer explanation of an enum member, by phrase id or literal text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumValueDescriptionAttribute : Attribute
    {
        private readonly LocalizedText _text;

        public EnumValueDescriptionAttribute(int phraseId)
        {
            _text = new LocalizedText(phraseId);
        }

        public EnumValueDescriptionAttribute(string text)
        {
            _text = new LocalizedText(text);
        }

        public int PhraseId { get { return _text.PhraseId; } }

        public string Description { get { return _text.Text; } }
    }

    /// <summary>
    /// Group an enum member is listed under (members sharing the phrase id share the group).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumGroupAttribute : Attribute
    {
        private readonly int _groupId;

        public EnumGroupAttribute(int groupPhraseId)
        {
            _groupId = groupPhraseId;
        }

        public int GroupId { get { return _groupId; } }

        public string GroupName { get { return Language.Translate(_groupId); } }
    }
    /// <summary>
    /// Finds the member of an enum that holds a value. Where several names share the value (the
    /// other names some libraries use), the first declared one with an EnumDisplayName is taken,
    /// so the label does not depend on which name ToString happens to return.
    /// </summary>
    internal static class EnumFields
    {
        public static FieldInfo Find(Type enumType, object value)
        {
            if (enumType == null || value == null)
            {
                return null;
            }
            object number = Convert.ChangeType(value, Enum.GetUnderlyingType(enumType));
            var fields = enumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => Equals(Convert.ChangeType(f.GetValue(null), Enum.GetUnderlyingType(enumType)), number))
                .OrderBy(f => f.MetadataToken)
                .ToList();
            return fields.FirstOrDefault(f => f.IsDefined(typeof(EnumDisplayNameAttribute), false)) ?? fields.FirstOrDefault();
        }
    }
}

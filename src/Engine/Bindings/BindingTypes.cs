namespace Engine.Bindings
{
    /// <summary>
    /// Where a binding takes its source object: the window's model, view or presenter, the nearest
    /// ISourceProvider up the hierarchy, or nowhere (the source is left as it is).
    /// </summary>
    public enum ValueSourceType
    {
        model,
        view,
        presenter,
        sourceProvider,
        none
    }

    /// <summary>
    /// listenField refreshes the binding on the source's OnChanged; once applies it only on refresh.
    /// </summary>
    public enum UpdateType
    {
        listenField,
        once
    }

    /// <summary>
    /// How InputFieldBinding writes an edit back to the property.
    /// </summary>
    public enum SaveValueType
    {
        asInt,
        asString
    }

    /// <summary>
    /// How TextMaker builds a label (see TextMaker.makeText).
    /// </summary>
    public enum TextBindingType
    {
        simpleText,
        formattedText,
        formattedKey,
        valueAsString,
        localeTextPlusValue,
        localeTextReplaceValue
    }
}

using System;

/// <summary>
/// What a message box shows and does: its buttons, their texts and actions, the input field and
/// the action run once the box has closed. Setters return the config so they can be chained.
/// </summary>
public class MessageBoxConfig
{
    public Action<string> OkAction { get; private set; }
    public Action<string> CancelAction { get; private set; }
    public Action<string> AdditionalAction { get; private set; }
    public Action<bool, string> OnHideEndAction { get; private set; }

    public bool IsCancelButton { get; private set; }
    public bool IsAdditionalButton { get; private set; }
    public bool IsInputField { get; private set; }

    public string OkButtonText { get; private set; }
    public string CancelButtonText { get; private set; }
    public string AdditionalButtonText { get; private set; }

    public MessageBoxConfig SetOkAction(Action<string> action)
    {
        OkAction = action;
        return this;
    }

    public MessageBoxConfig SetCancelAction(Action<string> action)
    {
        CancelAction = action;
        return this;
    }

    public MessageBoxConfig SetAdditionalAction(Action<string> action)
    {
        AdditionalAction = action;
        return this;
    }

    /// <summary>
    /// Runs after the hide animation with whether OK was pressed and the typed text.
    /// </summary>
    public MessageBoxConfig SetOnHideEndAction(Action<bool, string> action)
    {
        OnHideEndAction = action;
        return this;
    }

    public MessageBoxConfig SetCancelButton(bool show = true)
    {
        IsCancelButton = show;
        return this;
    }

    public MessageBoxConfig SetAdditionalButton(bool show)
    {
        IsAdditionalButton = show;
        return this;
    }

    public MessageBoxConfig SetInputField(bool show)
    {
        IsInputField = show;
        return this;
    }

    public MessageBoxConfig SetOkButtonText(string text)
    {
        OkButtonText = text;
        return this;
    }

    public MessageBoxConfig SetCancelButtonText(string text)
    {
        CancelButtonText = text;
        return this;
    }

    public MessageBoxConfig SetAdditionalButtonText(string text)
    {
        AdditionalButtonText = text;
        return this;
    }
}

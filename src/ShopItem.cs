/*
 * Base asset for shop entries, with the title and description taken from localized strings.
 * Subclasses decide visibility, whether the entry can be selected, the button text, and what
 * happens when it is shown, hidden or chosen. By default an item is not premium, not new, and uses
 * the default label color.
 */
using UnityEngine;

using l10n;

public abstract class ShopItem : ScriptableObject
{
    [SerializeField]
    protected LString title;
    [SerializeField]
    protected LString description;
    [SerializeField]
    private Color defaultLabelColor = Color.white;

    public abstract bool Hidden { get; }
    public abstract bool Active { get; }
    public abstract string ButtonText { get; }

    public abstract void BecameActive();
    public abstract void BecameInactive();

    public abstract bool Selected();

    public virtual bool IsPremium
    {
        get
        {
            return false;
        }
    }

    public virtual Color TitleLabelColor
    {
        get
        {
            return defaultLabelColor;
        }
    }
    public string Title
    {
        get
        {
            return title.Translate();
        }
    }

    public virtual string Description
    {
        get
        {
            return description.Translate();
        }
    }

    public virtual bool IsNewItem
    {
        get
        {
            return false;
        }
    }

    public virtual void ResetNewFlag()
    {
    }
}

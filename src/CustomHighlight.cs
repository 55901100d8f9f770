using UnityEngine;

/// <summary>
/// Custom highlight for TextLocalisation.
/// Must be on the same game object as TextLocalisation.
/// </summary>
public class CustomHighlight : MonoBehaviour
{
    /// <summary>
    /// Passed to TextManager.GetText as its style argument, and may stay null.
    /// </summary>
    [SerializeField] private string _style = null;

    //
    //	Public Properties

    public string Style
    {
        get { return _style; }
    }
}

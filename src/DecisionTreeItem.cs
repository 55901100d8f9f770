using UnityEngine;

/// <summary>
/// For switching on/off various decision trees items (buttons, fields, static content).
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class DecisionTreeItem : MonoBehaviour
{
	/// <summary>
	/// The current active/inactive status of this item.
	/// </summary>
	public bool IsShowing
	{
		get { return _isShowing; }
	}

	private UIAnimator _animator;
	private bool _isShowing;
	
	/// <summary>
	/// Overridable method to get components from the gameobject.
	/// </summary>
	public virtual void Awake()
	{
		_animator = GetComponent<UIAnimator>();
	}

	/// <summary>
	/// Shows this item.
	/// </summary>
	/// <param name="instant">If true, does not animate. Defaults to false./></param>
	public void Show(bool instant = false)
	{
		// The instant path also calls the animated Show afterwards.
		_isShowing = true;

		if (instant)
		{
			// ShowInstant is followed by the normal Show call, so both run when instant is set.
			_animator.ShowInstant();
		}

		_animator.Show();
	}
	
	/// <summary>
	/// Hides this item.
	/// </summary>
	public void Hide()
	{
		_isShowing = false;
		_animator.Hide();
	}
}

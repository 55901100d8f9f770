/*
 * On click, calls Step on the DecisionTreeController found in Awake among its parents, then has
 * that controller hide the _hide items and reveal the _reveal items.
 */
using UnityEngine;
using UnityEngine.UI;

public class DecisionTreeButton : MonoBehaviour
{
    [SerializeField] private DecisionTreeItem[] _hide;
    [SerializeField] private DecisionTreeItem[] _reveal;

    private DecisionTreeController _controller;

    private void Awake()
    {
        _controller = GetComponentInParent<DecisionTreeController>();
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        _controller.Step();
        _controller.Hide(_hide);
        _controller.Reveal(_reveal);
    }
}

/*
 * Drives the module 4 pages, chiefly a budget page where the user enters a budget, a currency and
 * a spreadsheet of item rows, and a review page that compares the budget with spending.
 * RefreshPageContent rebuilds the row objects from data saved in DataManager and keeps
 * _budgetTable as a per-row list of input fields in the same order as the panel's children. Edit
 * handlers recompute a row, write the whole table back through SaveBudgetTable and then call
 * UpdateBudgetTotals, which reads the saved data rather than the inputs, so saving must come
 * first. Navigation follows a fixed four-page sequence.
 */
using System;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Module4Controller : ModuleController
{
	//----------------------------------------
	[Header("Module 4")]

	[SerializeField] private TMP_InputField _budgetInput;
	[SerializeField] private TMP_InputField _currencyInput;
	[SerializeField] private RectTransform _budgetTablePanel;
	[SerializeField] private GameObject _budgetTableRowPrefab;
	[SerializeField] private RectTransform _budgetNewRowMenuPanel;
	[SerializeField] private UIAnimator _budgetNewRowMenuAnimator;
	[SerializeField] private Button _budgetNewRowMenuButton1;
	[SerializeField] private TextMeshProUGUI _budgetTotalText;
	[SerializeField] private TextMeshProUGUI _budgetDifferenceText;
	[SerializeField] private TextMeshProUGUI _reviewText;
	[SerializeField] private Color _budgetPositiveColor = Color.green;
	[SerializeField] private Color _budgetNegativeColor = Color.red;

	//----------------------------------------
	protected override int MODULE => 4;
	/// <summary>
	/// The review page's index serves as the maximum progress value.
	/// </summary>
	protected override int MAX_PROGRESS => GetPageIndex("MODULE4_REVIEW");

	/// <summary>
	/// One inner list per row, holding its item, count, price and total inputs in column order; the
	/// row index matches the row's sibling index in _budgetTablePanel, which row removal relies on.
	/// </summary>
	private List<List<TMP_InputField>> _budgetTable = new List<List<TMP_InputField>>();

	//----------------------------------------
	protected override void RefreshPageContent()
	{
		switch (CurrentPage)
		{
			case "MODULE4_BUDGET":

				PopulateBudgetTableNewRowMenu();

				// Set budget
				_budgetInput.text = Singleton<DataManager>.Instance.GetM4Budget().ToString("C");
				_currencyInput.text = Singleton<DataManager>.Instance.GetM4Currency();

				// Create vertical budget table (spreadsheet stle)
				_budgetTable = new List<List<TMP_InputField>>();
				(string, int, float)[] tableData = Singleton<DataManager>.Instance.NewM4BudgetTable(0);
				if (Singleton<DataManager>.Instance.AnyM4BudgetTableSet())
					tableData = Singleton<DataManager>.Instance.GetM4BudgetTable();

				// Rows are only added when there are too few children; surplus children are
				// removed in the loop below. Example: 2 existing children and 5 data rows
				// instantiate 3 prefabs.
				int n = _budgetTablePanel.childCount;
				if (n < tableData.Length)
				{
					for (int i = 0; i < tableData.Length - n; i++)
					{
						GameObject go = Instantiate(_budgetTableRowPrefab, _budgetTablePanel);
						go.transform.SetAsLastSibling();
					}
				}

				for (int i = 0; i < _budgetTablePanel.childCount; i++)
				{
					Transform child = _budgetTablePanel.GetChild(i);

					// If we have more inputs than items in the list
					if (i < tableData.Length)
					{
						// Each row's inputs are found by child position: 0 item, 1 count, 2 price,
						// 3 total, so the prefab must keep that order.
						_budgetTable.Add(new List<TMP_InputField>());

						TMP_InputField itemInput = child.GetChild(0).GetComponent<TMP_InputField>();
						itemInput.text = tableData[i].Item1;
						_budgetTable[i].Add(itemInput);

						TMP_InputField countInput = child.GetChild(1).GetComponent<TMP_InputField>();
						countInput.text = tableData[i].Item2.ToString();
						_budgetTable[i].Add(countInput);

						TMP_InputField priceInput = child.GetChild(2).GetComponent<TMP_InputField>();
						priceInput.text = tableData[i].Item3.ToString("C");
						_budgetTable[i].Add(priceInput);

						TMP_InputField totalInput = child.GetChild(3).GetComponent<TMP_InputField>();
						// The total is not stored; it is derived as count times price, e.g. 3 ×
						// 2.50 shows 7.50.
						totalInput.text = (tableData[i].Item2 * tableData[i].Item3).ToString("C");
						_budgetTable[i].Add(totalInput);

						// Activated explicitly, as AddNewBudgetTableRow also does, so used rows
						// show whatever the prefab's own active state.
						child.gameObject.SetActive(true);
					}
					else
					{
						// If we have extra inputs, delete them
						DestroyImmediate(child.gameObject);
						// DestroyImmediate removes the child at once, so the next child shifts
						// into index i; stepping back re-checks that index while childCount
						// shrinks to tableData.Length.
						i--;
					}
				}

				// Totals come from the saved DataManager table, not from the inputs just filled.
				UpdateBudgetTotals();

				break;

			case "MODULE4_REVIEW":

				// Spending is recomputed from the saved table as in UpdateBudgetTotals, e.g.
				// budget 100 with rows 2×30 and 1×50 gives a total of 110 and a difference of −10,
				// shown in the negative color.
				float budget = Singleton<DataManager>.Instance.GetM4Budget();
				float totalSpent = 0;
				foreach (var item in Singleton<DataManager>.Instance.GetM4BudgetTable())
					totalSpent += item.Item2 * item.Item3;
				float difference = budget - totalSpent;
				// Converted to a hex RGB string so it can go into a TextMeshPro rich-text color
				// tag below.
				string differenceColor = ColorUtility.ToHtmlStringRGB(difference >= 0 ? _budgetPositiveColor : _budgetNegativeColor);


				// Placeholders in the localized text are replaced with currency-formatted values;
				// the difference goes through FormatWithSign so a positive value gets a leading
				// plus.
				_reviewText.text = TextManager.GetText("MODULE4_REVIEW_TEXT", highlighter: _reviewText.GetComponent<CustomHighlight>()?.Style)
					.Replace("#BUDGET#", budget.ToString("C"))
					.Replace("#TOTAL#", totalSpent.ToString("C"))
					.Replace("#DIFFERENCE#", $"<color=#{differenceColor}>" + FormatWithSign(difference) + "</color>");

				break;
		}
	}

	//----------------------------------------
	protected override void GetNextBackButtons(ref string nextButtonText, ref string backButtonText)
	{
		switch (CurrentPage)
		{
			case "MODULE4_OBJECTIVES":
				_nextButton.interactable = true;
				nextButtonText = TextManager.GetText("MODULE4_ADVISE");
				break;
			case "MODULE4_ADVISE":
				_nextButton.interactable = true;
				nextButtonText = TextManager.GetText("MODULE4_BUDGET");
				backButtonText = TextManager.GetText("MODULE4_OBJECTIVES");
				break;
			case "MODULE4_BUDGET":
				// Moving on from the budget page requires IsModuleComplete, i.e. both DataManager
				// checks for a budget and a budget table to pass.
				_nextButton.interactable = IsModuleComplete();
				nextButtonText = TextManager.GetText("MODULE4_REVIEW");
				backButtonText = TextManager.GetText("MODULE4_ADVISE");
				break;
			case "MODULE4_REVIEW":
				_nextButton.interactable = true;
				nextButtonText = TextManager.GetText("MENU_REPORT").ToUpper();
				backButtonText = TextManager.GetText("MODULE4_BUDGET");
				break;
		}
	}

	private bool IsModuleComplete()
	{
		return Singleton<DataManager>.Instance.AnyM4BudgetSet() && Singleton<DataManager>.Instance.AnyM4BudgetTableSet();
	}

	//----------------------------------------
	public override void OnNextButtonPressed()
	{
		switch (CurrentPage)
		{
			case "MODULE4_OBJECTIVES": GoToPage("MODULE4_ADVISE"); break;
			case "MODULE4_ADVISE": GoToPage("MODULE4_BUDGET"); break;
			case "MODULE4_BUDGET": GoToPage("MODULE4_REVIEW"); break;
			case "MODULE4_REVIEW": Singleton<UIManager>.Instance.Report(); break;
		}
	}

	//----------------------------------------
	public override void OnBackButtonPressed()
	{
		// On the first page, back leaves the module through the UI manager's link instead of
		// moving to another page.
		if (_currentPage > 0)
		{
			switch (CurrentPage)
			{
				case "MODULE4_ADVISE": GoToPage("MODULE4_OBJECTIVES"); break;
				case "MODULE4_BUDGET": GoToPage("MODULE4_ADVISE"); break;
				case "MODULE4_REVIEW": GoToPage("MODULE4_BUDGET"); break;
			}
		}
		else
		{
			Singleton<UIManager>.Instance.GoToLink("VIDEO_STEP_4");
		}
	}

	//----------------------------------------

	public void OnSelectBudgetCurrencyInput(TMP_InputField input)
	{
		// On select, the currency text becomes a plain number for editing; under an en-US culture
		// "$1,234.50" becomes "1234.5", as "0.##" drops trailing zeros.
		input.text = float.Parse(input.text, NumberStyles.Currency).ToString("0.##");
	}

	public void OnEndEditBudgetCurrencyInput(TMP_InputField input)
	{
		// Parsed without NumberStyles.Currency, so this expects the plain numeric text left by the
		// select handler and turns it back into currency text.
		input.text = float.Parse(input.text).ToString("C");
	}

	public void OnBudgetInputEndEdit(string text)
	{
		// Plain float.Parse does not accept a currency symbol, so this relies on the unformatted
		// edit text.
		float value = float.Parse(text);
		Singleton<DataManager>.Instance.SetM4Budget(value);

		UpdateBudgetTotals();
		// Clearing the selection is skipped while the EventSystem is already changing selection,
		// since Unity rejects SetSelectedGameObject during one.
		if (!EventSystem.current.alreadySelecting)
			EventSystem.current.SetSelectedGameObject(null);
	}

	public void OnCurrencyInputEndEdit(string text)
	{
		Singleton<DataManager>.Instance.SetM4Currency(text);
		// Rebuilds the whole budget page, row objects included, after storing the new currency
		// text.
		RefreshPageContent();
	}

	public void OnBudgetTableEndEdit(TMP_InputField input)
	{
		// ignore empty row
		if (input.gameObject.name != "Line")
		{
			// recalculate total
			Transform parent = input.transform.parent;
			// Count, price and total are read from the row's sibling inputs by position; price and
			// total accept currency-formatted text.
			int itemCount = int.Parse(parent.GetChild(1).GetComponent<TMP_InputField>().text);
			TMP_InputField priceInput = parent.GetChild(2).GetComponent<TMP_InputField>();
			float pricePerItem = float.Parse(priceInput.text, NumberStyles.Currency);
			TMP_InputField totalInput = parent.GetChild(3).GetComponent<TMP_InputField>();
			float totalPrice = float.Parse(totalInput.text, NumberStyles.Currency);

			// Editing the total back-solves the unit price; editing anything else recomputes the
			// total. Example: count 4 and total 10.00 give price 2.50. A count below 1 is treated
			// as 1 only for this division, so count 0 yields a price equal to the total.
			if (input.gameObject.name == "Total")
			{
				if (itemCount < 1)
					itemCount = 1;
				pricePerItem = totalPrice / itemCount;
				priceInput.text = pricePerItem.ToString("C");
			}
			else
			{
				totalPrice = itemCount * pricePerItem;
				totalInput.text = totalPrice.ToString("C");
			}
		}

		// Saving precedes UpdateBudgetTotals because totals are read from the saved table; this
		// also runs for the "Line" input, so its text is stored.
		SaveBudgetTable();
		UpdateBudgetTotals();
		if (!EventSystem.current.alreadySelecting)
			EventSystem.current.SetSelectedGameObject(null);
	}

	public void ShowBudgetNewRowMenu()
	{
		// Opens the add-row menu at the mouse position, pulled back inside the parent by Clamp.
		_budgetNewRowMenuPanel.position = Clamp(Input.mousePosition);
		_budgetNewRowMenuAnimator.Show();
	}

	private Vector3 Clamp(Vector3 pos)
	{
		// Bottom left point is in Parent space (since this only affects the position),
		// but both the clamping and the returned pos have to be in local space
		Vector3 localPoint = (_budgetNewRowMenuPanel.parent as RectTransform).InverseTransformPoint(pos);
		// x ranges from the parent's left edge to its right edge minus the panel width, y from its
		// bottom edge plus the panel height to its top edge, which keeps the panel inside when its
		// pivot is at its top-left corner. Example: parent x from -400 to 400 and panel width 200
		// allow x from -400 to 200.
		localPoint = new Vector3(
			Mathf.Clamp(localPoint.x, (_budgetNewRowMenuPanel.parent as RectTransform).rect.xMin, ((_budgetNewRowMenuPanel.parent as RectTransform).rect.xMax - _budgetNewRowMenuPanel.rect.width)),
			Mathf.Clamp(localPoint.y, (_budgetNewRowMenuPanel.parent as RectTransform).rect.yMin + _budgetNewRowMenuPanel.rect.height, (_budgetNewRowMenuPanel.parent as RectTransform).rect.yMax),
			0.0f
		);

		// Converted back to world space because the caller assigns the result to position.
		return (_budgetNewRowMenuPanel.parent as RectTransform).TransformPoint(localPoint);
	}

	public void HideBudgetNewRowMenu()
	{
		_budgetNewRowMenuAnimator.Hide();
	}

	public void OnBudgetRemoveRowButtonPressed(Button button)
	{
		Transform child = button.transform.parent;
		// The sibling index is read before the object is destroyed and used as the _budgetTable
		// index, which holds only while both keep the same order.
		_budgetTable.RemoveAt(child.GetSiblingIndex());
		DestroyImmediate(child.gameObject);
		SaveBudgetTable();
		UpdateBudgetTotals();
	}

	public void AddNewBudgetTableRow(TextMeshProUGUI lineText)
	{
		GameObject go = Instantiate(_budgetTableRowPrefab, _budgetTablePanel);
		go.SetActive(true);
		Transform child = go.transform;
		child.SetAsLastSibling();

		List<TMP_InputField> newInput = new List<TMP_InputField>();

		TMP_InputField itemInput = child.GetChild(0).GetComponent<TMP_InputField>();
		itemInput.text = lineText.text;
		newInput.Add(itemInput);

		TMP_InputField countInput = child.GetChild(1).GetComponent<TMP_InputField>();
		// A new row starts with count 1 and zero price and total, so it adds nothing and the
		// displayed totals stay correct without recomputing.
		countInput.text = 1.ToString();
		newInput.Add(countInput);

		TMP_InputField priceInput = child.GetChild(2).GetComponent<TMP_InputField>();
		priceInput.text = 0f.ToString("C");
		newInput.Add(priceInput);

		TMP_InputField totalInput = child.GetChild(3).GetComponent<TMP_InputField>();
		totalInput.text = 0f.ToString("C");
		newInput.Add(totalInput);

		_budgetTable.Add(newInput);
		SaveBudgetTable();
	}

	private void SaveBudgetTable()
	{
		(string, int, float)[] tableData = new (string, int, float)[_budgetTable.Count];
		for (int i = 0; i < _budgetTable.Count; i++)
			tableData[i] = (_budgetTable[i][0].text, int.Parse(_budgetTable[i][1].text), float.Parse(_budgetTable[i][2].text, NumberStyles.Currency));
		Singleton<DataManager>.Instance.SetM4BudgetTable(tableData);
		// Refreshes the page buttons after the saved table changes.
		UpdatePageButtons();
	}

	private void UpdateBudgetTotals()
	{
		float total = 0;
		// With no table saved the total stays 0 and the difference equals the full budget.
		if (Singleton<DataManager>.Instance.AnyM4BudgetTableSet())
		{
			(string, int, float)[] tableData = Singleton<DataManager>.Instance.GetM4BudgetTable();
			foreach (var item in tableData)
			{
				total += item.Item2 * item.Item3;
			}
		}
		_budgetTotalText.text = total.ToString("C");

		float difference = Singleton<DataManager>.Instance.GetM4Budget() - total;
		_budgetDifferenceText.text = FormatWithSign(difference);
		// A zero difference counts as within budget and takes the positive color.
		if (difference >= 0)
			_budgetDifferenceText.color = _budgetPositiveColor;
		else
			_budgetDifferenceText.color = _budgetNegativeColor;
	}

	private string FormatWithSign(float value)
	{
		string sign = string.Empty;
		// Only positive values get a "+"; negative values rely on the currency format's own
		// negative sign, and zero gets none.
		if (value > 0)
			sign = "+";

		return sign + value.ToString("C");
	}

	private void PopulateBudgetTableNewRowMenu()
	{
		// Parse each button and get its text until we're out of bounds
		List<string> lines = new List<string>();
		int i = 0;
		bool keepGoing = true;
		while (keepGoing)
		{
			// Keys run MODULE4_BUDGET_LINE_1, _2 and so on; the loop stops at the first key whose
			// text is blank or equals the key itself, which this check treats as a missing entry.
			string lineKey = $"MODULE4_BUDGET_LINE_{++i}";
			string line = TextManager.GetText(lineKey, cacheText: false);
			if (string.IsNullOrWhiteSpace(line) || line == lineKey)
				keepGoing = false;
			else
				lines.Add(line);
		}

		// Child 0 of the menu panel is not a line button; buttons occupy indices 1 and up, and
		// index j shows lines[j - 1].
		i = _budgetNewRowMenuPanel.childCount - 1;
		// Create more buttons in case of insufficient bounds
		if (i < lines.Count)
		{
			// This adds lines.Count - i + 1 copies; any beyond the line count are destroyed by the
			// loop below. Example: 2 children (i = 1) and 3 lines add 3 buttons, giving indices 1
			// to 4, and index 4 is removed.
			for (int j = 0; j <= lines.Count - i; j++)
				Instantiate(_budgetNewRowMenuButton1, _budgetNewRowMenuPanel);
		}

		i = _budgetNewRowMenuPanel.childCount - 1;
		// Populate the buttons
		for (int j = i; j >= 1; j--)
		{
			if (j <= lines.Count)
			{
				_budgetNewRowMenuPanel.GetChild(j).GetComponentInChildren<TextMeshProUGUI>(true).text = lines[j - 1];
			}
			// Delete empty remaining buttons, but keep the first: new buttons are copied from it
			else if (j > 1)
				DestroyImmediate(_budgetNewRowMenuPanel.GetChild(j).gameObject);
		}
	}
}

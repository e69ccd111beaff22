/*
 * End-of-run results screen. Show takes a Data record, writes each of its seven integer stats into
 * a matching text field, and keeps the record so the retry and main-menu buttons can invoke its
 * callbacks. Buttons not wired in the inspector are looked up by name among the children each time
 * the component is enabled. The handler class only declares how the UI system loads the prefab.
 */
using JalleVik.Core.UISystem.UIAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace JalleVik.Module.UISystem.RunResult
{
	[DisallowMultipleComponent]
	[AddComponentMenu("FarmDesk/UISystem/UIRunResult")]
	public class UIRunResult : UIBase
	{
		[SerializeField] private TextMeshProUGUI completedDaysText;
		[SerializeField] private TextMeshProUGUI totalMoneyText;
		[SerializeField] private TextMeshProUGUI comboCountText;
		[SerializeField] private TextMeshProUGUI fruitHarvestedText;
		[SerializeField] private TextMeshProUGUI levelReachedText;
		[SerializeField] private TextMeshProUGUI bestLevelText;
		[SerializeField] private TextMeshProUGUI bestRevenueText;
		[SerializeField] private Button retryButton;
		[SerializeField] private Button mainMenuButton;

		private Data data;

		private void OnEnable()
		{
			// The name lookup runs only while the field is null, and a found button is stored in
			// the field so later enables reuse it.
			if (retryButton == null) retryButton = FindButtonByName("Retry");
			if (mainMenuButton == null) mainMenuButton = FindButtonByName("Menu");

			// RemoveAllListeners also drops listeners added in the inspector or by other code, so
			// while enabled these two callbacks are the only click handlers on the buttons.
			retryButton?.onClick.RemoveAllListeners();
			mainMenuButton?.onClick.RemoveAllListeners();
			retryButton?.onClick.AddListener(OnRetryClicked);
			mainMenuButton?.onClick.AddListener(OnMainMenuClicked);
		}

		private void OnDisable()
		{
			retryButton?.onClick.RemoveListener(OnRetryClicked);
			mainMenuButton?.onClick.RemoveListener(OnMainMenuClicked);
		}

		public override void Show(params object[] parameter)
		{
			// Input that is not a Data is ignored, leaving the texts and callbacks from the
			// previous Show in place.
			if (parameter == null || parameter.Length == 0 || parameter[0] is not Data newData) return;

			data = newData;
			// Each text field is optional: a null field is skipped and the remaining stats are
			// still written.
			completedDaysText?.SetText("{0}", data.CompletedDays);
			totalMoneyText?.SetText("{0}", data.TotalMoney);
			comboCountText?.SetText("{0}", data.ComboCount);
			fruitHarvestedText?.SetText("{0}", data.FruitHarvestedCount);
			levelReachedText?.SetText("{0}", data.LevelReached);
			bestLevelText?.SetText("{0}", data.BestLevel);
			bestRevenueText?.SetText("{0}", data.BestRevenue);
		}

		private void OnRetryClicked()
		{
			data?.OnRetry?.Invoke();
		}

		private void OnMainMenuClicked()
		{
			data?.OnMainMenu?.Invoke();
		}

		/// <summary>
		/// Searches children, including inactive ones, in hierarchy order and returns the first
		/// whose name contains the keyword ignoring case, so "Menu" also matches a button named
		/// "MainMenuButton"; returns null when none match.
		/// </summary>
		private Button FindButtonByName(string keyword)
		{
			Button[] buttons = GetComponentsInChildren<Button>(true);
			foreach (Button button in buttons)
			{
				if (button.name.IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0) return button;
			}

			return null;
		}

		public class Data
		{
			public int LevelReached;
			public int CompletedDays;
			public int TotalMoney;
			public int ComboCount;
			public int FruitHarvestedCount;
			/// <summary>
			/// Best values over all runs, as saved.
			/// </summary>
			public int BestLevel;
			public int BestRevenue;
			public Action OnRetry;
			public Action OnMainMenu;
		}
	}

	[UILoadOnStartup(false)]
	[UIMappingIdentifier(UIConfig.RunResult.Id)]
	[UILoadResourcePath("UI.RunResult/UI.RunResult")]
	[UILoadMethod(UILoadMethod.RESOURCES)]
	[DisallowMultipleComponent]
	[AddComponentMenu("FarmDesk/UISystem/UIRunResultHandler")]
	// UI runtime do nguoi dung tu dat vi tri trong prefab; config chi load path/identifier.
	public class UIRunResultHandler : UIBaseHandler
	{
	}
}

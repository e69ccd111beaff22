/*
 * Main menu screen that forwards its two button clicks to callbacks handed in through Show. The
 * companion handler class only carries the attributes the UI system reads to locate and load its
 * prefab. Listeners are attached while the component is enabled and removed when it is disabled.
 * Clicks that arrive before a Show call with a Data argument do nothing, because data is still
 * null.
 */
using JalleVik.Core.UISystem.UIAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadMethodAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadOnStartupAttribute;
using JalleVik.Core.UISystem.UIAttribute.UILoadResourcePathAttribute;
using JalleVik.Core.UISystem.UIAttribute.UIMappingIdentifierAttribute;
using JalleVik.Core.UISystem.UICoreSystem;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace JalleVik.Module.UISystem.MainMenuHUB
{
	[DisallowMultipleComponent]
	[AddComponentMenu("PribeNo/UISystem/UIMainMenuHUB")]
	public class UIMainMenuHUB : UIBase
	{
		[Header("BUTTONS")]
		[SerializeField] private Button settingButton;
		[SerializeField] private Button startButton;

		private Data data;

		/// <summary>
		/// Adding here and removing in OnDisable keeps the listeners paired, so toggling the object
		/// repeatedly does not stack duplicate handlers.
		/// </summary>
		private void OnEnable()
		{
			settingButton?.onClick.AddListener(OnClickSettingButton);
			startButton?.onClick.AddListener(OnClickStartButton);
		}

		private void OnDisable()
		{
			settingButton?.onClick.RemoveListener(OnClickSettingButton);
			startButton?.onClick.RemoveListener(OnClickStartButton);
		}

		private void OnClickSettingButton()
		{
			data?.OnClickSettingButtonAction?.Invoke();
		}

		private void OnClickStartButton()
		{
			data?.OnClickStartButtonAction?.Invoke();
		}

		public override void Show(params object[] parameter)
		{
			// Any call without a Data as its first argument is ignored and keeps the previous
			// callbacks; Show() or Show("x") leaves data unchanged.
			if (parameter == null || parameter.Length == 0 || parameter[0] is not Data newData) return;

			data = newData;
		}

		public class Data
		{
			public Action OnClickSettingButtonAction;
			public Action OnClickStartButtonAction;
		}
	}

	[UILoadOnStartup(false)]
	[UIMappingIdentifier(UIConfig.MainMenuHUB.Id)]
	[UILoadResourcePath("UI.MainMenuHUB/UI.MainMenuHUB")]
	[UILoadMethod(UILoadMethod.RESOURCES)]
	[DisallowMultipleComponent]
	[AddComponentMenu("PribeNo/UISystem/UIMainMenuHUBHandler")]
	// UI runtime do nguoi dung tu dat vi tri trong prefab; config chi load path/identifier.
	public class UIMainMenuHUBHandler : UIBaseHandler
	{
	}
}

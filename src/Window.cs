using System;
using System.Collections.Generic;
using Debug = System.Diagnostics.Debug;
using UnityEngine;
using System.Collections;


public class Window : MonoBehaviour {
	[HideInInspector]
	public List<GameObject> objectsToClear;

	[SerializeField] protected GameObject Background;
	[SerializeField] protected GameObject scrollView;
	[SerializeField] protected GameObject grid;

	public int WindowId { get; private set; }
	public InterfaceState interfaceState;
	public InterfaceState InterfaceState {
		get { return interfaceState; }
	}

	public delegate void openWindowEvent(Window wnd);
	public delegate void closeWindowEvent(Window wnd, bool CascadeClose);

	public static event openWindowEvent OnOpenWindow;
	public static event closeWindowEvent OnCloseWindow;

	public static event EventHandler<EventArgs> windowLoadFully;
	protected void windowLoadFullyEvent() { if (windowLoadFully != null) windowLoadFully(this, null); } //Вызов события

	private Dictionary<UIPanel, int> defaultDepths;
	private int depthModificatior;
	private bool isDefaultDepthGetted;

	/// <summary>
	/// Открытие окна
	/// </summary>
	public virtual void OpenWindow(int id, Hashtable contentParams = null) {
		if (SoundManager.Instance != null)
			SoundManager.Instance.PlaySingle("WindowOpen");
		NGUITools.SetActive(gameObject, true);
		Invoke("SafeScaleOpen",1.0f);

		WindowId = id;
		if (!isDefaultDepthGetted){
			var panels = GetComponentsInChildren<UIPanel>(true);
			defaultDepths = new Dictionary<UIPanel, int>();
			foreach (var panel in panels) {
				defaultDepths.Add(panel, panel.depth);
			}
			isDefaultDepthGetted = true;
		}

		foreach (var pair in defaultDepths) {
			pair.Key.depth = pair.Value + depthModificatior;
		}
		if (OnOpenWindow != null)
			OnOpenWindow(this);
	}

	/// <summary>
	/// Закрытие окна
	/// </summary>
	public virtual void CloseWindow(bool CascadeClose = false) {
		if (SoundManager.Instance != null)
			SoundManager.Instance.PlaySingle("WindowClose");
		CancelInvoke("SafeScaleOpen");
		NGUITools.SetActive(gameObject, false);
		if (OnCloseWindow != null)
			OnCloseWindow(this, CascadeClose);
	}

	protected virtual void CloseWindowWithDelay(bool CascadeClose = false) {
		SoundManager.Instance.PlaySingle("WindowClose");
		GetComponentInChildren<UIFadeController>().DisableManualy();
		CancelInvoke("SafeScaleOpen");
		if (OnCloseWindow != null)
			OnCloseWindow(this, CascadeClose);
	}

	/// <summary>
	/// Страховка для отрицательных координат.
	/// </summary>
	protected virtual void SafeScaleOpen() {
		if (gameObject.activeSelf) {
			gameObject.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Окно подробностей.
	/// Действие, осуществляемое данным окном при открытии другого окна.
	/// </summary>
	public virtual void ReactOnOtherWindowOpend(Window wnd) {}
	/// <summary>
	/// Окно подробностей.
	/// Действие, осуществляемое данным окном при закрытии другого окна.
	/// </summary>
	public virtual void ReactOnOtherWindowClosed() {}
	/// <summary>
	/// Инициализация содержимого окна.
	/// </summary>
	protected virtual void Initialization() {}
	/// <summary>
	/// Обновление времени в окне.
	/// </summary>
	public virtual void RefreshTime() {}
	/// <summary>
	/// Действие по нажатию кнопки с окна.
	/// </summary>
	public virtual void Click() {}
	/// <summary>
	/// Очистка созданных в окне объектов.
	/// </summary>
	public virtual void ClearObjects() {
		foreach (GameObject obj in objectsToClear)
			DestroyImmediate(obj);
		objectsToClear.Clear();
	}

	public virtual IEnumerator GridReposition() {
		yield return new WaitForSeconds(0.5f);
		grid.GetComponent<UIGrid>().Reposition();
	}
	/// <summary>
	/// Устанавливает смещение глубины для данного окна при открытии.
	/// Необходимо, когда открытое окно необходимо расположить выше по вертикали чем обычно или наоборот.
	/// </summary>
	/// <param name="newDepth">Смещение глубины (1 = над всеми остальными окнами, -1 = смещение ниже всех остальных). Вне качестве рекомендации есть константы модификаторов в классе сontrolNGUI</param>
	public void SetDepthModificator(int newDepth){
		depthModificatior = newDepth;
	}
	/// <summary>
	/// Закрывает окно с воспроизведением звука
	/// </summary>
	public void CloseWithSound(){
		SoundManager.Instance.PlaySingle("Click");
		CloseWindow();
	}
	/// <summary>
	/// Ре-инициализация позиции SpringPanel
	/// </summary>
	/// <param name="targetX">Координата, в которую будет плавно перемещаться центр содержимого</param>
	protected void ResetSpringPanel(float targetX = 0.0f){
		if (scrollView == null)
			return;
		var springPanel = scrollView.GetComponent<SpringPanel>();
		if (springPanel != null){
			springPanel.target.x = targetX;
			Invoke("SwitchSpringPanel", 0.05f);
		}
	}

	private void SwitchSpringPanel(){
		scrollView.GetComponent<SpringPanel>().enabled = true;
	}
}

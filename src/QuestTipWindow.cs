using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Подсказка для окна квестов.
/// </summary>
public class QuestTipWindow : TipWindow
{
    /// <summary>
    /// Ширина окна
    /// </summary>
    public float width;
    /// <summary>
    /// Высота окна
    /// </summary>
    public float height;
    /// <summary>
    /// Tween, меняющий координату окна по x
    /// </summary>
    public TweenPosition tween;    

    public override void Initialize(object[] args)
    {
        base.Initialize(args);
        Width = width;        
        Height = height;
        initPosition();
    }

    System.Collections.IEnumerator init()
    {
        while (WindowManager.instance.WindowsQueue.Count > 0)
        {
            yield return new WaitForSeconds(3);
        }
        initPosition();
    }

    void initPosition()
    {
        Vector3 pos;
        float requestWidth = 0;
        SalesPresenter sales = TopPanelBridge.UIPanel.GetSalesPresenter();
        //если есть акции, то нужно добавить их к ширине
        if(sales.salesGrid.GetChildList().Count > 0)
            requestWidth = sales.salesGrid.cellWidth / 2;

        //нужно найти ширину экрана в координатах мира,в плавающей точке
        UIRect viewRect = tipParent.GetComponent<UIRect>();
        pos = transform.position;
        pos.x = viewRect.worldCorners[2].x;
        transform.position = pos;        

        pos = transform.localPosition;
        pos.x -= (Width / 2) + requestWidth;
        pos.y += Height * 2;

        
        transform.localPosition = pos;

        tween = GetComponent<TweenPosition>();
        tween.enabled = false;
        tween.duration = 0.5f;

        Vector3 from = transform.localPosition;

        Vector3 to = from;
        to.x += Width + requestWidth;

        
        tween.from = from;
        tween.ResetToBeginning();
        tween.to = to;
        tween.temp = from;

        tween.Sample(1, false);
    }

    public event EventHandler ClickEvent;

    void OnClick()
    {
        if (ClickEvent != null)
            ClickEvent(this, EventArgs.Empty);
    }

    void OnDestroy()
    {
        ClickEvent = null;
    }
}

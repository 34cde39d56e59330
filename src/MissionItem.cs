/*
 * A mission list row: it holds the row's texts, its button and mission fields assigned by other
 * code, and on each button click passes itself to the callback from SetOnItemClicked.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour
{
    public Text textName, textDesc, textAward;
    public Button buttonAction;

    public int type;

    public float fodderNumber = -1;
    public float fodderNumberKeep = -1;
    public float type4Num = -1;
    public int isDouble;
    public int id;
    public int index;
    public int sumNum;
    public int pathId;
    public int log;
    private UnityAction<MissionItem> OnItemClicked;
    public string unit;
    public Text buttonText;

    private void Awake()
    {
        buttonAction.onClick.AddListener(OnClicked);
    }

    private void OnClicked()
    {
        OnItemClicked?.Invoke(this);
        // This runs after the callback and receives this component, the button and 0.15.
        ChickenUtils.SetButtonCooldown(this, buttonAction, 0.15f);
    }

    public void SetOnItemClicked(UnityAction<MissionItem> callback)
    {
        OnItemClicked = callback;
    }

    public void SetButtonText(string txt)
    {
        // The label is looked up under buttonAction on first use and then cached in buttonText.
        if (buttonText == null)
        {
            buttonText = buttonAction.GetComponentInChildren<Text>();
        }

        buttonText.text = txt;
    }

    /// <summary>
    /// Joins the mission fields and the contents of the three texts into one line.
    /// </summary>
    public override string ToString()
    {
        return
            $"index:{index} pathId:{pathId} log:{log} isDouble:{isDouble} fodderNumber:{fodderNumber} type:{type} sumNum:{sumNum} textName:{textName.text} textDesc:{textDesc.text} textAward:{textAward.text}id:{id} fodderNumberKeep:{fodderNumberKeep} type4Num:{type4Num}";
    }
}

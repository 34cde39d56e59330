/*
 * A row item with two labels, numeric ids and a type. Its highlight state is stored only in
 * whether whiteDot is active, and Awake starts it unhighlighted with empty labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class SignItem:MonoBehaviour
{
    public float id = 0;
    public float parentId = 0;  //父节点id
    /// <summary>
    /// 类型：1：出牌人，2：勾选
    /// </summary>
    public int type;
    public GameObject whiteDot;
    public Text textName;
    public Text textValue;
    public bool isHighLignt
    {
        set
        {
            whiteDot.SetActive(value);
        }
        get
        {
            return whiteDot.activeSelf;
        }
    }
    // Use this for initialization
    void Awake()
    {
        isHighLignt = false;
        textName.text = textValue.text =  "";
    }
    public void SetNameAndValue(string name, string val)
    {
        textName.text= name;
        textValue.text = val;
    }
}

/*
 * A relation list row whose SetType sets the badge colour and label and chooses between the
 * no-master placeholder and the info block.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RelationItem : MonoBehaviour
{
    public Image imageAvatar;
    public GameObject noMaster;
    public GameObject info;
    public Button buttonAddNow;
    public Image imageType;
    public Text textType;
    public Text textName;
    public Text textTime;
    public Text textAction;
    private Type type;

    public enum Type
    {
        NoMaster,
        Master,
        Apprentice,
    }

    public void SetType(Type t)
    {
        type = t;
        // NoMaster and Master share the orange badge (252, 110, 0) and the same label. NoMaster
        // shows the placeholder and hides info, while Master and Apprentice show info and hide the
        // placeholder, with Apprentice using green (89, 191, 17).
        switch (type)
        {
            case Type.NoMaster:
                imageType.color = new Color(252f / 255f, 110f / 255f, 0f / 255f);
                textType.text = "师";
                noMaster.SetActive(true);
                info.SetActive(false);
                break;
            case Type.Master:
                imageType.color = new Color(252f / 255f, 110f / 255f, 0f / 255f);
                textType.text = "师";
                noMaster.SetActive(false);
                info.SetActive(true);
                break;
            case Type.Apprentice:
                imageType.color = new Color(89f / 255f, 191f / 255f, 17f / 255f);
                textType.text = "徒";
                noMaster.SetActive(false);
                info.SetActive(true);
                break;
            default:
                break;
        }
    }
}

/*
 * Parents list rows under content, keeping their local layout, and RemoveAllItems destroys every
 * row placed there.
 */
using UnityEngine;

public class ListView : MonoBehaviour
{
    public Transform content;

    public void AddItem(GameObject item)
    {
        item.transform.SetParent(content, false);
    }

    public void RemoveAllItems()
    {
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }
}

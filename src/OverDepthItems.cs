/*
 * Scene singleton container for spawned items that starts hidden. After LastObjectSpawned, it
 * checks the latest item every half second and hides itself once that item is gone and no children
 * remain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OverDepthItems : MonoBehaviour
{
    static OverDepthItems _instance = null;
    private GameObject existingItem;

    private OverDepthItems()
    {
    }

    public static OverDepthItems instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<OverDepthItems>();
            }
            return _instance;
        }
    }

    public void SetActive(bool state)
    {
        gameObject.SetActive(state);
    }

	/// <summary>
	/// Registers the instance and hides the object; it must be active again before
	/// LastObjectSpawned, because Unity cannot start a coroutine on an inactive object.
	/// </summary>
	private void Awake () 
    {
        _instance = this;
        gameObject.SetActive(false);
	}

    /// <summary>
    /// Only a call made while nothing is tracked starts a watcher; later calls just replace
    /// existingItem, so the single watcher waits for the newest item.
    /// </summary>
    public void LastObjectSpawned(GameObject go)
    {
        if(existingItem == null)
        {
            existingItem = go;
            StartCoroutine(CheckIfObjectPresentInHierarchy(go));
        }
        else
        {
            existingItem = go;            
        }
    }

    /// <summary>
    /// The loop ends once existingItem is destroyed or cleared.
    /// </summary>
    public IEnumerator CheckIfObjectPresentInHierarchy(GameObject go)
    {
        while(existingItem != null)
        {
            yield return new WaitForSeconds(0.5f);
          
        }
        CheckIfSomethingExistsInObject();
    }

    /// <summary>
    /// The child list's count equals transform.childCount, so the container hides only when it is
    /// empty.
    /// </summary>
    private void CheckIfSomethingExistsInObject()
    {
        var list = transform.Cast<Transform>().Select(chid => chid.gameObject).ToList();
        if (list.Count == 0)
            gameObject.SetActive(false);
    }

    public bool CheckIfOverdepthContaints()
    {
        if (transform.childCount > 0)
            return true;
        else
            return false;
    }

	
}

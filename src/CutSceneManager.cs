/*
 * Plays named animations on this object's Animation component, deferred to Update and only once an
 * object tagged Player exists. Get finds the manager by tag or instantiates its prefab. Play and
 * PlayAnim queue a clip name, which Update plays and then clears.
 */
using UnityEngine;

public class CutSceneManager : MonoBehaviour {

    private GameObject player;

    private string nextAnim = string.Empty;

	// Use this for initialization
	void Start () {

        player = GameObject.FindGameObjectWithTag("Player");
	}

    public static CutSceneManager Get()
    {
        GameObject go = GameObject.FindGameObjectWithTag("CutSceneManager");
        if (go == null)
        {
            go = (GameObject)Instantiate(Resources.Load("Prefabs/Utils/Managers/cutSceneManager"));
        }

        return go.GetComponent<CutSceneManager>();
    }

    void PlayAnim()
    {
        nextAnim = animation.clip.name;
    }

    public void Play(string anim)
    {
        nextAnim = anim;
    }
	
	// Update is called once per frame
	void Update () {


        // Retries the Player lookup every frame until it succeeds.
        if (!player)
        {
            Start();
        }

        if (!player)
            return;

        if (nextAnim != string.Empty)
        {
            animation.Play(nextAnim);
            nextAnim = string.Empty;
            
        }
	}
}

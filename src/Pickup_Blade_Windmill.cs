/*
 * Marks windmill blade One or Two as held on the SceneManager_One component of the object tagged
 * SceneManager, then lets the base class hide the blade.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(SphereCollider))]
public class Pickup_Blade_Windmill : Pickup_Base {

    public enum piece { One, Two };
    public piece blade;

    public override void CollectObject()
    {
        // Track blade on Scene Manager
        if (blade == piece.One)
        {
            GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_One>().hasWindmillBlade1 = true;
        }
        if (blade == piece.Two)
        {
            GameObject.FindGameObjectWithTag("SceneManager").GetComponent<SceneManager_One>().hasWindmillBlade2 = true;
        }
        // Call base to remove blade from scene
        base.CollectObject();
    }
}

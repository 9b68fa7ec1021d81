/*
 * Scene component that shows the ModelSelect view when started and does nothing when ended.
 */
using VallezaFramework;
using UnityEngine;

public class GameStartInitSceneComponent : SceneComponent
{
    public override void StartComponent()
    {
        ShowView(typeof(ModelSelect));
    }

    public override void EndComponent()
    {
    }
}

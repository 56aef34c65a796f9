using UnityEngine;

/// <summary>
/// Model viewer behind the card screens: shows one card's model under ActorRoot, which its
/// camera renders into the screens' model texture.
/// </summary>
public class UIActorModle : MonoBehaviour {
    public Transform ActorRoot;
    GameObject model;

    public static UIActorModle Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Replaces the shown model with the one of card id once that has loaded.
    /// </summary>
    public void ShowCardModel(int id)
    {
        StartCoroutine(ActorCreateHelper.LoadActorModel(DataSet.GetCard(id).resource, go => {
            if (model != null)
                Destroy(model);
            model = go;
            model.transform.parent = ActorRoot;
            model.transform.localPosition = Vector3.zero;
        }));
    }
}

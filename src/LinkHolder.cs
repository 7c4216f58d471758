using UnityEngine;

public class LinkHolder : MonoBehaviour {
    public enum DestroyFor {
        None = 0,
        Android = 1,
        iOS = 2,
        Both = 3,
    }

    public string link;

    public DestroyFor destroyFor;

    public void Awake() {
#if UNITY_ANDROID && !UNITY_KINDLE
        if (destroyFor == DestroyFor.Android || destroyFor == DestroyFor.Both) {
        Destroy(this);
    }
#elif UNITY_IOS
    if (destroyFor == DestroyFor.iOS || destroyFor == DestroyFor.Both) {
        Destroy(this);
    }
#endif
    }

    public void goToLink() {
        Application.OpenURL(link);
    }
}

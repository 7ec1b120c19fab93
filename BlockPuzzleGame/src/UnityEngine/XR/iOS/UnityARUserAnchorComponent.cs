/*
 * Keeps a GameObject registered as a user anchor in the native AR session: Awake registers it at
 * its current position, ResetAnchor removes any earlier anchor before moving and registering
 * again, and OnDestroy removes the current anchor id.
 */
using UnityEngine;

namespace UnityEngine.XR.iOS
{

    public class UnityARUserAnchorComponent : MonoBehaviour
    {
        public string AnchorId { get; private set; }

        public void ResetAnchor(Vector3 position)
        {
            //remove old
            if (AnchorId != null)
            {
                UnityARSessionNativeInterface.GetARSessionNativeInterface().RemoveUserAnchor(AnchorId);
            }
            this.transform.position = position;
            AnchorId = UnityARSessionNativeInterface.GetARSessionNativeInterface().AddUserAnchorFromGameObject(gameObject).identifierStr;
        }

        protected void Awake()
        {
            ResetAnchor(transform.position);
        }

        protected void OnDestroy()
        {
            UnityARSessionNativeInterface.GetARSessionNativeInterface().RemoveUserAnchor(AnchorId);
        }
    }
}

/*
 * Opens a fixed external web address whenever the event system reports a pointer click on this
 * object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PrivacyPolicy : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        Application.OpenURL("https://docs.google.com/document/d/PRIVACY_POLICY_DOCUMENT_ID/edit");
    }
}

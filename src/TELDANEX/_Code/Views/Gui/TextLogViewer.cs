/*
 * Shows a TextLog by copying each header field and its content into a matching LangText assigned
 * in the inspector.
 */
using UnityEngine;

public class TextLogViewer : MonoBehaviour
{
    [SerializeField] private LangText _hStart;
    [SerializeField] private LangText _hEnd;
    [SerializeField] private LangText _hSender;
    [SerializeField] private LangText _hReceiver;
    [SerializeField] private LangText _hTimestamp;
    [SerializeField] private LangText _hEncode;
    [SerializeField] private LangText _content;

    /// <summary>
    /// Every one of the seven LangText fields must be assigned, or this call fails partway through.
    /// </summary>
    public void SetLog(TextLog log)
    {
        _hStart.Set(log.hStart);
        _hEnd.Set(log.hEnd);
        _hEncode.Set(log.hEncode);
        _hSender.Set(log.hSender);
        _hReceiver.Set(log.hReceiver);
        _hTimestamp.Set(log.hTime);
        _content.Set(log.content);
    }
}

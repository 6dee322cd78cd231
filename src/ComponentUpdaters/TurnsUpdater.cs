/*
 * Mirrors the session's turn count in a child text: Start shows GameSession.Current.Turns and
 * subscribes, each TurnsChangedEvent rewrites it, and OnDestroy unsubscribes.
 */
using UnityEngine;

public class TurnsUpdater : MonoBehaviour
{
    private KText _text;

    private void Start()
    {
        _text = gameObject.GetComponentInChildren<KText>();

        Events.Instance.AddListener<TurnsChangedEvent>(OnTurnsChangedEvent);

        _text.Text = GameSession.Current.Turns.ToString();
    }
    
    public void OnDestroy()
    {
        // Unsubscribing stops the event system from calling into this destroyed component.
        Events.Instance.RemoveListener<TurnsChangedEvent>(OnTurnsChangedEvent);
    }

    private void OnTurnsChangedEvent(TurnsChangedEvent e)
    {
        _text.Text = e.Turns.ToString();            
    }
}

/*
 * Keeps a KText label in step with the real player's Consul count: Load sets the start value and
 * subscribes to ConsulChangedEvent, each event rewrites the label, and OnDestroy unsubscribes;
 * zero or less shows "+".
 */
using Alpha;
using UnityEngine;

public class ConsulUpdater : MonoBehaviour
{
    private KText _text;

    public void Load(KText counter)
    {
        _text = counter;
        Events.Instance.AddListener<ConsulChangedEvent>(OnConsulChangedEvent);
        _text.Text = Player.RealPlayer.Consul <= 0 ? "+" : Player.RealPlayer.Consul.ToString();
    }

    public void OnDestroy()
    {
        Events.Instance.RemoveListener<ConsulChangedEvent>(OnConsulChangedEvent);
    }

    private void OnConsulChangedEvent(ConsulChangedEvent e)
    {
        _text.Text = e.Left.ToString();
        if (e.Left <= 0)
        {
            _text.Text = "+";
        }
    }
}

using Alpha;
using UnityEngine;

public class ConsulUpdater : MonoBehaviour
{
    private KText _text;

    public void Load(KText counter)
    {
        _text = counter;
        Events.Instance.AddListener<ConsulChangedEvent>(OnTurnsChangedEvent);
        _text.Text = Player.RealPlayer.Consul <= 0 ? "+" : Player.RealPlayer.Consul.ToString();
    }

    public void OnDestroy()
    {
        Events.Instance.RemoveListener<ConsulChangedEvent>(OnTurnsChangedEvent);
    }

    private void OnTurnsChangedEvent(ConsulChangedEvent e)
    {
        _text.Text = e.Left.ToString();
        if (e.Left <= 0)
        {
            _text.Text = "+";
        }
    }
}

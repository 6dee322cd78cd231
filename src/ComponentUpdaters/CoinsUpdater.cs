/*
 * Keeps a child counter text in step with coin changes: Start seeds it from
 * Player.RealPlayer.StarCoins and subscribes, each event also bubbles the parent Counter, and
 * OnDestroy unsubscribes.
 */
using Alpha;
using UnityEngine;

public class CoinsUpdater : MonoBehaviour
{
    private const int LIMIT = 10000;
    private const int SHORTER = 1000;
    private KCounterText _text;
    private Counter _counter;

    private void Start()
    {
        _text = gameObject.GetComponentInChildren<KCounterText>();
        _counter = gameObject.GetComponentInParent<Counter>();

        // Subscribing only after the lookups means the handler never sees unset components.
        Events.Instance.AddListener<CoinsChangedEvent>(OnCoinsChangedEvent);

        _text.Formatter = Formatter;
        _text.Value = Player.RealPlayer.StarCoins;
    }

    public void OnDestroy()
    {
        Events.Instance.RemoveListener<CoinsChangedEvent>(OnCoinsChangedEvent);
    }

    private void OnCoinsChangedEvent(CoinsChangedEvent e)
    {
        _text.ChangeValue(e.Coins);
        _counter.StopAllActions();
        Animations.Bubble(_counter);
    }

    private string Formatter(int value)
    {
        // Integer division truncates, so 12999 becomes 12 and shows as "12K"; values below 10000
        // show in full.
        if (value >= LIMIT)
        {
            return (value / SHORTER).ToString("N0", Help.MoneyFormat) + "K";
        }

        return value.ToString("N0", Help.MoneyFormat);
    }
}

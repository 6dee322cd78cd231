/*
 * Shows the session's money in a child KCounterText: Start installs the formatter, sets the start
 * value and subscribes to MoneyChangedEvent, whose new amount goes to ChangeValue.
 */
using UnityEngine;

public class MoneyUpdater : MonoBehaviour
{
    private const int LIMIT = 100000000; //Hundred millions
    private const int SHORTER = 1000000;
    private KCounterText _text;

    private void Start()
    {
        _text = gameObject.GetComponentInChildren<KCounterText>();

        Events.Instance.AddListener<MoneyChangedEvent>(OnMoneyChangedEvent);

        _text.Formatter = Formatter;
        _text.Value = GameSession.Current.Money;
    }

    public void OnDestroy()
    {
        Events.Instance.RemoveListener<MoneyChangedEvent>(OnMoneyChangedEvent);
    }

    private void OnMoneyChangedEvent(MoneyChangedEvent e)
    {
        _text.ChangeValue(e.Money);
    }

    /// <summary>
    /// From LIMIT up, integer division gives whole millions plus "KK": 123,456,789 / SHORTER = 123,
    /// shown as "123KK". Smaller values show in full, grouped per Help.MoneyFormat.
    /// </summary>
    private string Formatter(int value)
    {
        if (value >= LIMIT)
        {
            return (value / SHORTER).ToString("N0", Help.MoneyFormat) + "KK";
        }
        return value.ToString("N0", Help.MoneyFormat);
    }
}

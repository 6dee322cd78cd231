/*
 * Shows one reputation icon for each faction with a positive value in a pattern, laid out as an
 * overlapping horizontal strip, and flips them in at random moments. Create builds and places the
 * icons and starts the flip-in. AnimateOut uses the same icon list, so it needs Create to have
 * run.
 */
using System.Collections.Generic;
using Alpha;
using UnityEngine;

public class ReputationHint : UnityObject
{
    private List<ReputationIcon> _icons;

    public void Create(int[] repPattern)
    {
        _icons = new List<ReputationIcon>();

        for (int i = 0, k = 0; i < GameSession.Current.Factions.Length; i++)
        {
            // Zero or negative entries get no icon. repPattern needs at least as many entries as
            // there are factions. k counts only the icons made, so the flag passed to Load is true
            // for the second, fourth and later even-numbered icons.
            if (repPattern[i] > 0)
            {
                k++;
                var icon = new GameObject(i.ToString()).AddComponent<ReputationIcon>();
                icon.transform.parent = transform;
                icon.transform.localPosition = new Vector3(0f, 0f, -0.5f);
                icon.Load(GameSession.Current.Factions[i], repPattern[i], k % 2 == 0);
                _icons.Add(icon);
            }
        }

        // With no icons the list stays empty, so AnimateOut later does nothing.
        if (_icons.Count == 0)
        {
            return;
        }

        // Наезжаем на друг-друга
        if (_icons.Count == 2)
        {
            // The two icons are pulled toward each other. For example, with both 4 wide, icon 0
            // moves 1 unit right and icon 1 moves 1 unit left.
            _icons[0].transform.Translate((_icons[1].Size.x + 1) * 0.5f - 1.5f, 0, 0);
            _icons[1].transform.Translate((_icons[0].Size.x + 1) * -0.5f + 1.5f, 0, 0);
        }
        else
        {
            // Shifts the first icon right and each later one is placed to the left of the previous
            // one, overlapping by 1 unit. For example, with three icons 2 wide, the first moves 2
            // units and each next icon sits 1 unit further left.
            _icons[0].transform.Translate((_icons[0].Size.x * _icons.Count + _icons.Count - 1 - _icons[0].Size.x) * 0.5f +
                                          0.5f, 0f, 0.1f);
            for (int i = 1; i < _icons.Count; i++)
            {
                _icons[i].transform.localPosition = new Vector3(
                    _icons[i - 1].transform.localPosition.x - (_icons[i - 1].Size.x + _icons[i].Size.x) * 0.5f + 1f, 0f, -0.5f);
            }
        }

        // Анимация появления
        AnimateIn();
    }

    private void AnimateIn()
    {
        for (int i = 0; i < _icons.Count; i++)
        {
            // Each icon waits a random time under 0.5 seconds, and its ShowReputation is handed to
            // the flip-in call.
            Animations.HorizontalFlipIn(_icons[i], (float)Help.Random.NextDouble() * 0.5f, _icons[i].ShowReputation);
        }
    }

    public void AnimateOut()
    {
        for (int i = 0; i < _icons.Count; i++)
        {
            // The copy gives each lambda its own index. Capturing i would give every callback the
            // value i holds after the loop ends.
            var n = i;
            _icons[i].HideReputation((float)Help.Random.NextDouble() * 0.5f, () => Animations.HorizontalFlipOut(_icons[n]));
        }
    }
}

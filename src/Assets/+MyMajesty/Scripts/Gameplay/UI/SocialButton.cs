/*
 * Adds a waiting mode to a sprite button: setting Waiting to true hides the label, puts a waiting
 * indicator in its place and disables the button, and setting it back to false removes the
 * indicator and returns the button to Normal.
 */
using UnityEngine;

public class SocialButton : KSpriteButton
{
    private UIWaitingIndicator _waitingIndicator = null;

    public bool Waiting
    {
        get
        {
            return _waitingIndicator != null;
        }

        set
        {
            // Setting the value it already has does nothing, so a second true creates no extra
            // indicator and a second false never destroys an indicator that is gone.
            if (value == Waiting)
                return;

            if (value)
            {
                if (Label != null)
                    Label.gameObject.SetActive(false);

                _waitingIndicator = UIWaitingIndicator.Create(null);
                _waitingIndicator.transform.parent = transform;
                _waitingIndicator.transform.localPosition = new Vector3(0, -20, -0.1f);
                _waitingIndicator.LayerId = Layer;
                _waitingIndicator.SortingOrder = SortingOrder;
                _waitingIndicator.Color = TextColor;
                State = States.Disabled;
            }
            else
            {
                if (Label != null)
                    Label.gameObject.SetActive(true);

                // Any state the button had before waiting began is not restored; it always comes
                // back as Normal.
                Destroy(_waitingIndicator.gameObject);
                _waitingIndicator = null;
                State = States.Normal;
            }
        }
    }
}

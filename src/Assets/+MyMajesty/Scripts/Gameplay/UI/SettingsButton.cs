/*
 * A two-state toggle button: each press flips the state between Normal and Checked, and setting
 * the state swaps the shown sprite between CheckedSprite and UncheckedSprite. Sprite loading makes
 * the same choice when no normal sprite path is set, and release only plays the click sound.
 */
using UnityEngine;

public class SettingsButton: KSpriteButton
{
    public class SettingsButtonStates : States
    {
        protected SettingsButtonStates(string value)
            : base(value)
        {
        }

        /// <summary>
        /// The only added state; OnPress toggles between it and States.Normal.
        /// </summary>
        public static readonly SettingsButtonStates Checked = new SettingsButtonStates(@"Checked");
    }

    public string CheckedSprite = null;
    public string UncheckedSprite = null;

    protected override void LoadSprite()
    {
        // A configured NormalSpritePath is kept, so the state-based choice applies only when none
        // was given.
        if (string.IsNullOrEmpty(NormalSpritePath))
        {
            NormalSpritePath = _state == SettingsButtonStates.Checked ? CheckedSprite : UncheckedSprite;
        }
        
        base.LoadSprite();
    }

    protected override void OnPress()
    {
        // Any state other than Normal, Checked included, goes back to Normal.
        if (State == States.Normal)
            State = SettingsButtonStates.Checked;
        else
            State = States.Normal;
    }

    public override States State 
    { 
        get
        {
            return base.State;
        }
        set 
        { 
            _state = value;
            // Every set overwrites NormalSpritePath, replacing any configured path.
            if (_state == SettingsButtonStates.Checked)
            {
                NormalSpritePath = CheckedSprite;
            }
            else NormalSpritePath = UncheckedSprite;
            
            _sprite.SetSprite(NormalSpritePath);
        }
    }

    protected override void OnUnpress()
    {
        // A per-button ClickSfx takes precedence over the default sound.
        SoundManager.Instance.PlaySfx(ClickSfx != null ? ClickSfx : ClickDefaultSfx);
    }

    public override Color Color
    {
        get
        {
            // Loads on first use so color can be read or set before the sprite exists.
            if (!_isLoaded)
                Load();
            
            return _sprite.color;
        }
        set
        {
            if (!_isLoaded)
                Load();
            
            _sprite.color = value;
            if (Label != null)
                Label.Color = TextColor;
        }
    }

    public bool TextVisible
    {
        get
        {
            return Label.gameObject.activeSelf;
        }

        set
        {
            Label.gameObject.SetActive(value);
        }
    }
}

// The row order of LostReasonDialog ("Revolution.Reason0".."Reason4").
public enum GameEnding
{
    RedZone,
    NotEnoughMoney,
    AssassinationAttempt,
    WarLost,
    TooPowerfullFaction
}

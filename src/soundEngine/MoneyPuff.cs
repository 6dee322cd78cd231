/*
 * Spawns count sprites at from. Each one bursts out by a random offset, waits its turn, flies to
 * to, and destroys itself. The callback runs when the last piece arrives. The sprites are returned
 * right away, while their actions are still pending.
 */
using Alpha;
using UnityEngine;

// Coins or crystals that burst out at a point and fly to a counter.
public static class MoneyPuff
{
    public enum Types
    {
        Coins,
        Crystals
    }

    private const float BURST = 40f;
    private const float BURST_TIME = 0.25f;
    private const float FLIGHT_TIME = 0.6f;
    /// <summary>
    /// Staggers departures: piece i waits i*0.08 s after its burst, so with 5 pieces the last one
    /// leaves 0.32 s after the first.
    /// </summary>
    private const float STEP = 0.08f;

    // callBack runs once, when the last piece arrives.
    public static KSprite[] Show(Types type, int count, Vector3 from, Vector3 to, float delay,
        System.Action callBack = null, int layer = 0, int sortingOrder = 0)
    {
        // With no pieces the callback runs at once, synchronously, and an empty array is returned.
        if (count <= 0)
        {
            if (callBack != null) callBack();
            return new KSprite[0];
        }

        var pieces = new KSprite[count];
        for (int i = 0; i < count; i++)
        {
            KSprite piece = new GameObject(type.ToString()).AddComponent<KSprite>();
            piece.Layer = layer;
            piece.SortingOrder = sortingOrder;
            piece.Load("Atlases/Gameplay/Gameplay", type == Types.Coins ? "MoneyIcon" : "CoinsIcon");
            piece.transform.position = from;

            // The last piece has the longest wait, and every piece has the same burst and flight
            // times, so it is the last to arrive.
            bool last = i == count - 1;
            // Each axis offset is uniform between -40 and 40 units.
            var burst = new Vector3((float)(Help.Random.NextDouble() * 2 - 1) * BURST, (float)(Help.Random.NextDouble() * 2 - 1) * BURST, 0);
            piece.RunAction(new ActionSequence(
                new ActionDelay(delay),
                new ActionEaseExponentialOut(new ActionPositionBy(burst, BURST_TIME)),
                new ActionDelay(i * STEP),
                new ActionEaseExponentialIn(new ActionPositionTo(to, FLIGHT_TIME)),
                new ActionCallFunc(target => { if (last && callBack != null) callBack(); }),
                new ActionDestroy(piece.gameObject)));
            pieces[i] = piece;
        }
        return pieces;
    }
}

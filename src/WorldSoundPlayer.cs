/*
 * Broadcasts a named world sound event, with this object's position and 1f, to every
 * IPlaySoundHandler.
 */
using UnityEngine;

public class WorldSoundPlayer : GameViewBehaviour
{
    public void PlaySoundEvent(string eventKey)
    {
        BroadcastToAllGameObjectsWithInterface<IPlaySoundHandler>(delegate (IPlaySoundHandler x, bool y)
        {
            x.OnPlayWorldSoundEvent(eventKey, transform.position, 1f);
        });
    }
}

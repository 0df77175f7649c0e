/*
 * Runs a scripted tutorial sequence as a coroutine, driven by the music. It clears the player's
 * walls and spawns two rows of five cycles to the player's right, then drives them through
 * speed-ups and queued turns, and finally crashes them. Almost every wait is derived from
 * MusicManager beat, bar or cycle timing, so each action lands on the music. cyclesSpawned is set
 * at the start, and ResetCyclesSpawned runs just before the crashes. DoRightTurn is started once
 * per index of the first row, and each array entry is null-checked before every use.
 */
using UnityEngine;
using System.Collections;

public partial class TutorialStateManager : AnimEffectBox
{
    /// <summary>
    /// Spawns two rows of five cycles beside the player that speed up and turn, timed against the
    /// music; each wait is measured in beats, bars or the time to the next cycle.
    /// </summary>
    public IEnumerator SpawnSpeedUpCycleRows(AudioFileManager aFM)
    {
        // Set before the first yield, so the flag is already true when the caller's StartCoroutine
        // returns.
        cyclesSpawned = true;
        
        // Only the reference is captured here; each spawn position reads the player's transform at
        // that moment, so the rows follow the player as it moves.
        CycleParameters playerCP = GameManager.Instance.PlayerSelfData.CycleParameters;

        //spawning power ups
        CycleParameters[] powerUpSpawn = new CycleParameters[5];
        CycleParameters[] psuSpawn = new CycleParameters[5];

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);
        playerCP.MoveCycleDigitally.RemoveWalls(false, true, false);

        #region Power Ups

        for (int i = 0; i < powerUpSpawn.Length; i++)
        {
            // The right offset is multiplied by (i + 1), so the row extends outward: with x = 2
            // the cycles sit 2, 4, 6, 8 and 10 units right. Up and forward offsets stay the same
            // for all five.
            Vector3 newPos = playerCP.transform.position + playerCP.transform.right * powerUpSpeedUpCycle[0].x * (i + 1) + playerCP.transform.up * powerUpSpeedUpCycle[0].y + playerCP.transform.forward * powerUpSpeedUpCycle[0].z;
            // Red rises and green falls by 0.2 per index, so i = 0 gives (0, 1, 1) and i = 4 gives
            // (0.8, 0.2, 1).
            powerUpSpawn[i] = SpawnCycle("", new Color(0.2f * i, 1 - 0.2f * i, 1, 1), newPos, playerCP.transform.rotation);
            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);
            
            Vector3 otherPos = playerCP.transform.position + playerCP.transform.right * powerUpSpeedUpCycle[1].x * (i + 1) + playerCP.transform.up * powerUpSpeedUpCycle[1].y + playerCP.transform.forward * powerUpSpeedUpCycle[1].z;
            // Same stepping as the first row with red fixed: i = 0 gives (1, 1, 0) and i = 4 gives
            // (1, 0.2, 0.8).
            psuSpawn[i] = SpawnCycle("", new Color(1, 1 - 0.2f * i, 0.2f * i, 1), otherPos, playerCP.transform.rotation);
            // Together with the half-beat wait above, each pair takes 2 beats, so all ten spawns
            // span 10 beats.
            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 1.5f);
        }
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);

        //after spawning power ups
        for (int i = 0; i < powerUpSpawn.Length; i++)
        {
            // Two speed-ups per index, half a beat apart, take 5 beats in all. Each speed-up both
            // records the power-up on PlayerData and applies it through ChangeSpeed.
            for (int j = 0; j < 2; j++)
            {
                if (powerUpSpawn[i] != null)
                {
                    powerUpSpawn[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                    powerUpSpawn[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                }

                if (psuSpawn[i] != null)
                {
                    psuSpawn[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                    psuSpawn[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                }
                yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);
            }
        }
        // Turns are queued from the outermost cycle inward, an eighth of a beat apart. The first
        // row turns left and the second row turns right.
        for (int i = powerUpSpawn.Length - 1; i >= 0; i--)
        {
            if (powerUpSpawn[i] != null)
            {
                powerUpSpawn[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
            }
            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.125f);
        }
        for (int i = psuSpawn.Length - 1; i >= 0; i--)
        {
            if (psuSpawn[i] != null)
            {
                psuSpawn[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }
            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.125f);
        }
        // Each row turns back on its own bar boundary, this time innermost first: the first row
        // turns right, then the second row turns left on the following bar.
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
        //move oposite way
        for (int i = 0; i < powerUpSpawn.Length; i++)
        {
            if (powerUpSpawn[i] != null)
            {
                powerUpSpawn[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }
            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.125f);
        }
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
        for (int i = 0; i < psuSpawn.Length; i++)
        {
            if (psuSpawn[i] != null)
            {
                psuSpawn[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
            }
            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.125f);
        }

        //speed up until dead
        for (int i = 0; i < powerUpSpawn.Length; i++)
        {
            // Three speed-ups per index this time, still half a beat apart, for 7.5 beats.
            for (int j = 0; j < 3; j++)
            {
                if (powerUpSpawn[i] != null)
                {
                    powerUpSpawn[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                    powerUpSpawn[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                }

                if (psuSpawn[i] != null)
                {
                    psuSpawn[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                    psuSpawn[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                }
                yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);
            }
        }


        #endregion
        // A fixed two seconds, not tied to the music, followed by a wait that realigns to the next
        // cycle.
        yield return new WaitForSeconds(2f);
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);

        //spawning collisions

        for (int i = 0; i < powerUpSpawn.Length; i++)
        {
            if (powerUpSpawn[i] != null)
            {
                powerUpSpawn[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }
            // Started even for a null entry, because DoRightTurn checks for null itself.
            // rightTurnRoutine keeps only the most recently started routine.
            rightTurnRoutine = StartCoroutine(DoRightTurn(powerUpSpawn[i], i));
            
            // Two bars between indices, so the five first-row cycles are spread over ten bars.
            yield return new WaitForSeconds(MusicManager.Instance.DurationBar * 2f);
        }

        for(int i = 0; i < psuSpawn.Length; i ++)
        {
            if (psuSpawn[i] != null)
            {
                // Each present second-row cycle gets three speed-ups a quarter beat apart,
                // rechecked after every wait, then a left turn. A null entry goes straight to the
                // bar wait.
                for(int j = 0; j < 3; j ++)
                {
                    yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.25f);
                    if (psuSpawn[i] != null)
                    {
                        psuSpawn[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                        psuSpawn[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                    }
                }

                if (psuSpawn[i] != null)
                {
                    psuSpawn[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
                }
            }
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
        }
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);

        //clean up and tutorial complete
        ResetCyclesSpawned();
        //spawn crashes

        for (int i = 0; i < powerUpSpawn.Length; i++)
        {
            // CycleCrashed is called twice per index, with the cycle's own collider and null, half
            // a beat apart. The pairs go down both rows over 5 beats.
            for (int j = 0; j < 2; j++)
            {
                if (powerUpSpawn[i] != null)
                {
                    powerUpSpawn[i].MoveCycleDigitally.CycleCollisions.CycleCrashed(powerUpSpawn[i].collider, null);
                }
                if (psuSpawn[i] != null)
                {
                    psuSpawn[i].MoveCycleDigitally.CycleCollisions.CycleCrashed(psuSpawn[i].collider, null);
                }
                yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);
            }

        }
    }

    IEnumerator DoRightTurn(CycleParameters cP, int i)
    {
        // This delay is in plain seconds, not beats. For example, i = 2 waits 4.5 s, so later
        // cycles turn a quarter second apart after their own start.
        yield return new WaitForSeconds(4 + i * 0.25f);
        if (cP != null)
        {
            cP.MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
        }
    }
}

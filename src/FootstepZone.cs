/*
 * Marks a zone with a surface type and maps surfaces to footstep sounds. tickTock true picks the
 * Tick variant and false the Tock, and surfaces other than grass, snow and sand fall back to the
 * generic pair. The static default surface is grass.
 */
using UnityEngine;

public class FootstepZone : MonoBehaviour 
{
  public static SurfaceType defaultSurface = SurfaceType.Grass;

  public SurfaceType surfaceType;

  public static GameSound SurfaceToGameSound(SurfaceType surface, bool tickTock)
  {
    switch (surface)
    {
    case SurfaceType.Grass:
      return tickTock ? GameSound.Footstep_Grass_Tick_Double : GameSound.Footstep_Grass_Tock_Double;
    case SurfaceType.Snow:
      return tickTock ? GameSound.Footstep_Snow_Tick_Double : GameSound.Footstep_Snow_Tock_Double;
    case SurfaceType.Sand:
      return tickTock ? GameSound.Footstep_Sand_Tick_Double : GameSound.Footstep_Sand_Tock_Double;
    default:
      return tickTock ? GameSound.Footstep_Tick_Double : GameSound.Footstep_Tock_Double;
    }
  }
}

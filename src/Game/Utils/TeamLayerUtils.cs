/*
 * Maps a team index (0 or 1) to physics layer names and builds layer bitmasks for weapons. A
 * weapon's target mask covers a team's body layer and physical shield, plus its energy shield
 * unless the damage is Energy. The damage mask chooses whose targets count. Heal hits the own
 * team. Other damage hits the opposing team, found as 1 - team, and also the own team when
 * friendly fire is on. The collision mask adds the own team layer and the default layers. Any team
 * value other than 0 or 1 indexes past the arrays and throws.
 */
using UnityEngine;
using Game.Weapon;

namespace Game.Utils {
  public static class TeamLayerUtils {

    private static readonly string[] DefaultLayersNames = new[] {
      "Default", "NoShadow",
      "NearShadows", "MiddleShadows", "FarShadows"
    };

    /// <summary>
    /// The mask is recomputed from the layer names on every access rather than cached.
    /// </summary>
    public static int DefaultLayerMask {
      get { return LayerMask.GetMask(DefaultLayersNames); }
    }
    
    private static readonly string[] TeamLayers = { "Team0", "Team1" };
    private static readonly string[] EnergyShieldLayers = {"EnergyShieldTeam0", "EnergyShieldTeam1"};
    private static readonly string[] PhysicalShieldLayers = {"PhysicalShieldTeam0", "PhysicalShieldTeam1"};


    public static int GetWeaponTargetDamageMask(int team, WeaponDamageType weaponDamageType) {
      int result = LayerMask.GetMask(new []{TeamLayers[team], PhysicalShieldLayers[team]});
      // Example: team 1 with Energy damage gives the Team1 and PhysicalShieldTeam1 bits only. Any
      // other damage type also sets the EnergyShieldTeam1 bit.
      return weaponDamageType == WeaponDamageType.Energy ? result : result | 1 << LayerMask.NameToLayer(EnergyShieldLayers[team]);
    }

    public static int GetWeaponDamageMask(int team, WeaponDamageType weaponDamageType, bool friendlyFire) {
      if(weaponDamageType == WeaponDamageType.Heal) {
        // Heal returns its target mask at once, so friendlyFire has no effect on it.
        return GetWeaponTargetDamageMask(team, weaponDamageType);  
      }

      // 1 - team swaps 0 and 1, so team 0 aims at team 1's layers and the reverse.
      int mask = GetWeaponTargetDamageMask(1 - team, weaponDamageType);
      return friendlyFire
        ? mask | GetWeaponTargetDamageMask(team, weaponDamageType)
        : mask;
    }

    public static int GetWeaponCollisionMask(int team, WeaponDamageType weaponDamageType, bool friendlyFire) {
      // The collision mask includes the own team layer even without friendly fire, so projectiles
      // still collide with allies that they do not damage.
      return GetWeaponDamageMask(team, weaponDamageType, friendlyFire) | GetTeamMask(team) | DefaultLayerMask;
    }

    public static string GetTeamLayerName(int team) {
      return TeamLayers[team];
    }

    public static int GetTeamLayer(int team) {
      return LayerMask.NameToLayer(TeamLayers[team]);
    }

    public static int GetTeamMask(int team) {
      return 1 << LayerMask.NameToLayer(TeamLayers[team]);
    }

    public static int GetEnergyLayer(int team) {
      return LayerMask.NameToLayer(EnergyShieldLayers[team]);
    }

    public static int GetPhysicalLayer(int team) {
      return LayerMask.NameToLayer(PhysicalShieldLayers[team]);
    }
  }
}

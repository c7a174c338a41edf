/*
 * Reports gacha availability by fetching the permanent-preset happening from the menu context and
 * checking IsActive on it through May.
 */
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using Solvovel.App.Utils.Extensions;

public static class GachaAvailabilityUtils {
    public static bool IsGachaAvailable() {
        var permanentHappening = Game.Core.MenuContext.Happenings.GetHappeningByPreset<IHappening>(HappeningPreset.Type.Permanent);
        
        return permanentHappening.May(x => x.IsActive());
    }
}

/*
 * Builds the text and analytics tag for a social post of a given type. The constructor resolves a
 * localized title, a randomly chosen localized description and an analytics source name, then
 * keeps them in read-only properties. Postcombat and PostcombatSquad share the same title and
 * description keys but report different sources. A type with no case gets empty strings.
 */
using System;
using Game.Localization;
using UnityEngine;

public class PostInfo {
	const string ProfileViewTitleTag = "fb/profile_wall_header";
	/// <summary>
	/// The description keys are format strings; GetPostDesc fills {0} with a random variant number.
	/// </summary>
	const string ProfileViewDescTag = "fb/profile_wall_text_{0}";

	const string MechViewTitleTag = "fb/3dview_wall_header";
	const string MechViewDescTag = "fb/3dview_wall_text_{0}";

	const string PostCombatTitleTag = "fb/postcombat_wall_header";
	const string PostCombatDescTag = "fb/postcombat_wall_text_{0}";

	const string FestivalRollTitleTag = "fb/ny_event_header";
	const string FestivalRollDescTag = "fb/ny_event_text_{0}";

	const string DreamSquadTitleTag = "fb/friends_squad_post_header";
	const string DreamSquadDescTag = "fb/friends_squad_post_text_{0}";

	const string PostCombatDuelTitleTag = "fb/postcombat_duel_wall_header";
	const string PostCombatDuelDescTag = "fb/postcombat_duel_wall_text_{0}";

	/// <summary>
	/// Bounds passed to Random.Range; its integer form excludes the upper bound, so the variant
	/// drawn is 1 to 4.
	/// </summary>
	const int MinDescTagIndex = 1;
	const int MaxDescTagIndex = 5;

	public enum PostType {
		Profile,
		MechView,
		Postcombat,
		PostcombatSquad,
		FestivalRoll,
		DreamSquad,
		PostcombatDuel,
	}

	/// <summary>
	/// The title and description are resolved once, here, so a PostInfo keeps the same random
	/// description for its lifetime.
	/// </summary>
	public PostInfo(PostType type) {
		Type = type;
		Title = GetPostTitle(type);
		Desc = GetPostDesc(type);
		Source = GetPostAnalyticsSource(type);
	}

	public PostType Type { get; private set; }
	public string Title { get; private set; }
	public string Desc { get; private set; }
	public string Source { get; private set; }

	/// <summary>
	/// Static and free of localization, so the source name can be read without building a PostInfo.
	/// </summary>
	public static string GetPostAnalyticsSource(PostType type) {
		switch (type) {
			case PostType.MechView:
				return "3Dview";
			case PostType.Profile:
				return "profile";
			case PostType.Postcombat:
				return "postCombatSolo";
			case PostType.PostcombatSquad:
				return "postCombatSquad";
			case PostType.FestivalRoll:
				return "gacha";
			case PostType.DreamSquad:
				return "dreamSquad";
			case PostType.PostcombatDuel:
				return "postCombatDuel";
		}

		return string.Empty;
	}

	string GetPostTitle(PostType type) {
		switch (type) {
			case PostType.Profile:
				return Localization.GetText(ProfileViewTitleTag);
			case PostType.MechView:
				return Localization.GetText(MechViewTitleTag);
			case PostType.Postcombat:
			case PostType.PostcombatSquad:
				return Localization.GetText(PostCombatTitleTag);
			case PostType.FestivalRoll:
				return Localization.GetText(FestivalRollTitleTag);
			case PostType.DreamSquad:
				return Localization.GetText(DreamSquadTitleTag);
			case PostType.PostcombatDuel:
				return Localization.GetText(PostCombatDuelTitleTag);
		}

		return string.Empty;
	}

	/// <summary>
	/// Draws the variant before the switch, so each new PostInfo of the same type may get a
	/// different description; for example, variant 3 fills {0} in the type's description key with
	/// 3.
	/// </summary>
	string GetPostDesc(PostType type) {
		int descIndex = UnityEngine.Random.Range(MinDescTagIndex, MaxDescTagIndex);
		
		switch (type) {
			case PostType.Profile:
				return Localization.GetText(string.Format(ProfileViewDescTag, descIndex));
			case PostType.MechView:
				return Localization.GetText(string.Format(MechViewDescTag, descIndex));
			case PostType.Postcombat:
			case PostType.PostcombatSquad:
				return Localization.GetText(string.Format(PostCombatDescTag, descIndex));
			case PostType.FestivalRoll:
				return Localization.GetText(string.Format(FestivalRollDescTag, descIndex));
			case PostType.DreamSquad:
				return Localization.GetText(string.Format(DreamSquadDescTag, descIndex));
			case PostType.PostcombatDuel:
				return Localization.GetText(string.Format(PostCombatDuelDescTag, descIndex));
		}

		return string.Empty;
	}
}

/*
 * Pairs an avatar with a leaderboard tier ID; the constructor stores both as public fields and
 * does no checking.
 */
using Big;
using Crosstales.BWF;
using ExitGames.Client.Photon;
using MoonSharp.Interpreter;
using PlayFab;
using PlayFab.ClientModels;
using Photon.Pun;
using UniRx;
using UnityEngine;
using Zenject;

public class TierAvatar
{
	public Avatar avatar;
	public TierID leaderboardTier;
	public TierAvatar(Avatar avatar, TierID leaderboardTier)
	{
		this.avatar = avatar;
		this.leaderboardTier = leaderboardTier;
	}
}

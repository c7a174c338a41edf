/*
 * Translates between the server's ResponseError codes and the client's PlayerRequestFailReason
 * values, and builds PlayerRequestFailInfo and ErrorMessage objects from them. GetFailReason maps
 * the server code first and then lets the HTTP status override it. GetFailInfo wraps that reason
 * together with the server message. GetResponseError maps a reason back to a server code, and
 * GetErrorMessage rebuilds a server message from the stored text alone. The two mappings are not
 * exact inverses, so a round trip can lose the original code.
 */
using BattleMechs.Client.Message;

public static class RestClientUtils
{
    public static PlayerRequestFailReason GetFailReason(int errCode, ResponseError responseError)
    {
        // The result starts at Unknown, and a server code with no case below keeps that value
        // unless the status check overrides it.
        var failReason = PlayerRequestFailReason.Unknown;

        // Almost every case is a one-to-one rename; the exceptions are the GSM token case and the
        // two EULA cases.
        switch (responseError)
        {
            case ResponseError.REQUEST_NOT_FOUND:
                failReason = PlayerRequestFailReason.RequestNotFound;
                break;

            case ResponseError.NOT_LOGGED:
                failReason = PlayerRequestFailReason.NotLogged;
                break;

            case ResponseError.BAD_REQUEST:
                failReason = PlayerRequestFailReason.BadRequest;
                break;

            case ResponseError.OLD_VERSION:
                failReason = PlayerRequestFailReason.OldVersion;
                break;

            case ResponseError.MONEY:
                failReason = PlayerRequestFailReason.Money;
                break;

            case ResponseError.SUBMISSION_TIME_EXCEEDED:
                failReason = PlayerRequestFailReason.SubmissionTimeExceeded;
                break;

            case ResponseError.BATTLE_NOT_YET_CALCULATED:
                failReason = PlayerRequestFailReason.BattleNotYetCalculated;
                break;

            case ResponseError.UPGRADE_ALREADY_IN_UPGRADE:
                failReason = PlayerRequestFailReason.AlreadyInUpgrade;
                break;

            case ResponseError.UPGRADE_COUNT_EXCEEDED:
                failReason = PlayerRequestFailReason.UpgradesCountExceeded;
                break;

            case ResponseError.UPGRADE_NO_NEXT_LEVEL:
                failReason = PlayerRequestFailReason.NoNextLevel;
                break;

            case ResponseError.STORE_NO_SUBSCRIPTION:
                failReason = PlayerRequestFailReason.NoSuchSubscription;
                break;

            case ResponseError.NOT_ENOUGH_TIME_ELAPSED:
                failReason = PlayerRequestFailReason.NotEnoughTimeElapsed;
                break;

            case ResponseError.NOT_ENOUGH_FREE_REPAIRS:
                failReason = PlayerRequestFailReason.NotEnoughFreeRepairs;
                break;

            case ResponseError.MECH_BROKEN:
                failReason = PlayerRequestFailReason.MechBroken;
                break;

            case ResponseError.LOCKED_BY_PLAYER_LEVEL:
                failReason = PlayerRequestFailReason.LockedByPlayerLevel;
                break;

            case ResponseError.LOCKED_BY_MECH_LEVEL:
                failReason = PlayerRequestFailReason.LockedByMechLevel;
                break;

            case ResponseError.FORBIDDEN:
                failReason = PlayerRequestFailReason.Forbidden;
                break;

            case ResponseError.ALREADY_ATTACHED:
                failReason = PlayerRequestFailReason.AlreadyAttached;
                break;

            case ResponseError.MAINTENANCE:
                failReason = PlayerRequestFailReason.Maintenance;
                break;
            case ResponseError.FIX_PROFILE_BLOCK_SUSPENDED_ACCOUNT:
                failReason = PlayerRequestFailReason.AccountSuspended;
                break;
            case ResponseError.INVALID_BUILD:
                failReason = PlayerRequestFailReason.InvalidBuild;
                break;
            // An expired GSM token from the server is reported as OldOSVersion, and
            // GetResponseError maps that reason back to this same code.
            case ResponseError.ANDROID_GSM_TOKEN_EXPIRED:
                failReason = PlayerRequestFailReason.OldOSVersion;
                break;
            case ResponseError.EULA_NOT_ACCEPTED:
                failReason = PlayerRequestFailReason.EulaNotAccepted;
                break;
            // Both EULA codes collapse into EulaNotAccepted, so the reason alone cannot tell which
            // one the server sent.
            case ResponseError.EULA_VERSION_CHANGED:
                failReason = PlayerRequestFailReason.EulaNotAccepted;
                break;
        }

        // The status is checked last and always wins. For example, errCode 401 with MONEY yields
        // NetworkError, while errCode 500 with MONEY yields Money.
        switch (errCode)
        {
            case 400:
            case 401:
                failReason = PlayerRequestFailReason.NetworkError;
                break;
        }
        return failReason;
    }

    public static PlayerRequestFailInfo GetFailInfo(int errCode, ResponseError responseError, ErrorMessage serverErrorMessage)
    {
        // The reason is derived first; PlayerRequestFailInfo then takes the server text only when
        // it is non-empty.
        var failReason = GetFailReason(errCode, responseError);
        return new PlayerRequestFailInfo(serverErrorMessage, failReason);
    }

    public static ResponseError GetResponseError(PlayerRequestFailInfo info)
    {
        // Reasons with no case below, such as Unknown, NetworkError and EulaNotAccepted, come back
        // as UNKNOWN_ERROR.
        var responseError = ResponseError.UNKNOWN_ERROR;

        // This switch reverses the one-to-one pairs of GetFailReason. Because 400 and 401 turn
        // into NetworkError there, a BAD_REQUEST received with status 400 comes back here as
        // UNKNOWN_ERROR, not as BAD_REQUEST.
        switch (info.reason)
        {
            case PlayerRequestFailReason.RequestNotFound:
                responseError = ResponseError.REQUEST_NOT_FOUND;
                break;

            case PlayerRequestFailReason.NotLogged:
                responseError = ResponseError.NOT_LOGGED;
                break;

            case PlayerRequestFailReason.BadRequest:
                responseError = ResponseError.BAD_REQUEST;
                break;

            case PlayerRequestFailReason.OldVersion:
                responseError = ResponseError.OLD_VERSION;
                break;

            case PlayerRequestFailReason.Money:
                responseError = ResponseError.MONEY;
                break;

            case PlayerRequestFailReason.SubmissionTimeExceeded:
                responseError = ResponseError.SUBMISSION_TIME_EXCEEDED;
                break;

            case PlayerRequestFailReason.BattleNotYetCalculated:
                responseError = ResponseError.BATTLE_NOT_YET_CALCULATED;
                break;

            case PlayerRequestFailReason.AlreadyInUpgrade:
                responseError = ResponseError.UPGRADE_ALREADY_IN_UPGRADE;
                break;

            case PlayerRequestFailReason.UpgradesCountExceeded:
                responseError = ResponseError.UPGRADE_COUNT_EXCEEDED;
                break;

            case PlayerRequestFailReason.NoNextLevel:
                responseError = ResponseError.UPGRADE_NO_NEXT_LEVEL;
                break;

            case PlayerRequestFailReason.NoSuchSubscription:
                responseError = ResponseError.STORE_NO_SUBSCRIPTION;
                break;

            case PlayerRequestFailReason.NotEnoughTimeElapsed:
                responseError = ResponseError.NOT_ENOUGH_TIME_ELAPSED;
                break;

            case PlayerRequestFailReason.NotEnoughFreeRepairs:
                responseError = ResponseError.NOT_ENOUGH_FREE_REPAIRS;
                break;

            case PlayerRequestFailReason.MechBroken:
                responseError = ResponseError.MECH_BROKEN;
                break;

            case PlayerRequestFailReason.LockedByPlayerLevel:
                responseError = ResponseError.LOCKED_BY_PLAYER_LEVEL;
                break;

            case PlayerRequestFailReason.LockedByMechLevel:
                responseError = ResponseError.LOCKED_BY_MECH_LEVEL;
                break;

            case PlayerRequestFailReason.Forbidden:
                responseError = ResponseError.FORBIDDEN;
                break;

            case PlayerRequestFailReason.AlreadyAttached:
                responseError = ResponseError.ALREADY_ATTACHED;
                break;

            case PlayerRequestFailReason.Maintenance:
                responseError = ResponseError.MAINTENANCE;
                break;
            case PlayerRequestFailReason.AccountSuspended:
                responseError = ResponseError.FIX_PROFILE_BLOCK_SUSPENDED_ACCOUNT;
                break;
            case PlayerRequestFailReason.InvalidBuild:
                responseError = ResponseError.INVALID_BUILD;
                break;
            // This reverses the GSM token mapping above, so this pair survives a round trip
            // unchanged.
            case PlayerRequestFailReason.OldOSVersion:
                responseError = ResponseError.ANDROID_GSM_TOKEN_EXPIRED;
                break;
        }

        return responseError;
    }

    public static ErrorMessage GetErrorMessage(PlayerRequestFailInfo info)
    {
        // A fresh message is built from info.errorMessage only, which is an empty string when no
        // server text was present.
        return new ErrorMessage()
        {
            error = info.errorMessage
        };
    }
}

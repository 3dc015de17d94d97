using System;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// The game's Photon client: turns the client's operation responses and room events into static events.
/// </summary>
public class PhotonClient : LoadBalancingClient
{
    public delegate void OpCreateGameAction();
    public delegate void OpJoinGameAction();
    public delegate void OpErrorAction();
    public delegate void OpJoinRandomGameFailAction();
    public delegate void OpJoinGameFailAction();
    public delegate void JointEventAction();

    /// <summary>
    /// The events are static, so subscribers must unsubscribe or they outlive their objects.
    /// </summary>
    public static event OpCreateGameAction OnOpCreateGame;
    public static event OpJoinGameAction OnOpJoinGame;
    public static event OpErrorAction OnOpError;
    public static event OpJoinRandomGameFailAction OnOpJoinRandomGameFail;
    public static event OpJoinGameFailAction OnOpJoinGameFail;
    public static event JointEventAction OnJoinEvent;
    public static event Action OnLeaveEvent;
    public static event Action<Hashtable> OnPropertiesChangeEvent;
    public static event Action<byte, Hashtable> OnCustomEvent;

    public override void OnOperationResponse(OperationResponse response)
    {
        // The base handling runs first, so the client's state is already updated when listeners
        // react.
        base.OnOperationResponse(response);
        bool ok = response.ReturnCode == ErrorCode.Ok;
        // Other operation codes raise no event here.
        switch (response.OperationCode)
        {
            case OperationCode.CreateGame:
                // A failed create goes to the generic OnOpError, not to a create-specific event.
                if (ok) OnOpCreateGame?.Invoke();
                else OnOpError?.Invoke();
                break;
            case OperationCode.JoinGame:
                if (ok) OnOpJoinGame?.Invoke();
                else
                {
                    // JoinRoom hears a failed join by name through the join-random failure event.
                    OnOpJoinGameFail?.Invoke();
                    OnOpJoinRandomGameFail?.Invoke();
                }
                break;
            case OperationCode.JoinRandomGame:
                // Random-join success reuses OnOpJoinGame, so listeners cannot tell which kind of
                // join succeeded.
                if (ok) OnOpJoinGame?.Invoke();
                else OnOpJoinRandomGameFail?.Invoke();
                break;
        }
    }

    public override void OnEvent(EventData photonEvent)
    {
        // Base handling first, as in OnOperationResponse.
        base.OnEvent(photonEvent);
        switch (photonEvent.Code)
        {
            case EventCode.Join:
                OnJoinEvent?.Invoke();
                break;
            case EventCode.Leave:
                OnLeaveEvent?.Invoke();
                break;
            case EventCode.PropertiesChanged:
                OnPropertiesChangeEvent?.Invoke((Hashtable)photonEvent[ParameterCode.Properties]);
                break;
        }
    }
}

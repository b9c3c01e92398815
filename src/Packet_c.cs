/// <summary>
/// Client-to-server opcodes, written as the first byte of each packet by PacketManager. Values run
/// from 1 to 23 in declaration order; 43 is left free because the player update is sent as the
/// literal 43.
/// </summary>
public enum Packet_c
{
    Logout = 1,
    ChatMessage,
    PlayerShot,
    LoginRequest,
    ButtonClick,
    ObjectClick,
    DropItem,
    MoveItem,
    ClickItem,
    PickupItem,
    UnequipItem,
    Ping,
    MeleeAttack,
    ThrowItem,
    ThrowableExplosion,
    WithdrawBankItem,
    VoiceChatID,
    FractionalCryptoCollection,
    ForgWeaponTrackers,
    NPCAttack,
    ProjectileHit,
    ItemPlace,
    MineRock
}

namespace Game.Mail {
    public class GarageSlotUnlockedMailMessge : MailMessage {
        public GarageSlotUnlockedMailMessge():  base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(GarageSlotUnlockedMailMessge).ToString())){}
    }
}

/*
 * Immediate notification with no payload, signalling that products were updated, with its id
 * generated from this type's name.
 */
namespace Game.Mail {
    public class ProductsUpdatedMailMessage : MailMessage {
        public ProductsUpdatedMailMessage()
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(ProductsUpdatedMailMessage).ToString())) {
        }
    }
}

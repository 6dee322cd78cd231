// A notification control (NotificationControl); nothing asks more of it.
public interface INotification
{
}

/// <summary>
/// A pop-up for the message or tutorial box: its text and the name of its icon sprite.
/// </summary>
public class Message
{
    public string Text { get; set; }
    public string Icon { get; set; }
}

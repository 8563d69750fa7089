namespace TellaDor.HUD
{
    /// <summary>
    /// One value on the data bus and the key it was written under.
    /// </summary>
    public class DataBusObject
    {
        public DataBusKey Id { get; }

        public object Value { get; }

        public DataBusObject(DataBusKey id, object value)
        {
            Id = id;
            Value = value;
        }
    }
}

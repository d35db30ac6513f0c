namespace Game.Common.Data
{
    /// <summary>
    /// Defines the type of element, can be Model, Tool, Scenic or a Container
    /// </summary>
    public enum ElementType
    {
        Container,
        Scenic,
        Model,
        Tool
    }
}

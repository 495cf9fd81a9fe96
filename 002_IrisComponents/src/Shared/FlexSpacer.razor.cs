namespace Iris.Components.Shared;

public partial class FlexSpacer
{
}

namespace Iris.Components.Brokers.ConnectionDetails;

/// <summary>Marks the views that the view registries hold for a connection's tabs.</summary>
public interface IConnectionEndpointsView;

public interface IConnectionReadView;

public interface IConnectionSendView;

/*
 * Message types for package tests. OrderCreated combines a string, an int, an enum, a string list
 * and a nested Address class.
 */
using System.Collections.Generic;

namespace SamplePackage;

public enum OrderStatus { Created, Paid, Shipped }

public class Address
{
    public string City { get; set; } = "";
    public int Zip { get; set; }
}

public class OrderCreated
{
    public string OrderId { get; set; } = "";
    public int Quantity { get; set; }
    public OrderStatus Status { get; set; }
    public List<string> Tags { get; set; } = [];
    public Address ShipTo { get; set; } = new();
}

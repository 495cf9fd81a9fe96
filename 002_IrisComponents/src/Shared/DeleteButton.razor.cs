/*
 * Parameters for a generic button: an item of any type T, a callback carrying a T, a title
 * defaulting to Delete, and extra CSS classes.
 */
using Iris.Components.Theme;
using Microsoft.AspNetCore.Components;

namespace Iris.Components.Shared;

public partial class DeleteButton<T>
{
    [Parameter] public T Item { get; set; } = default!;
    [Parameter] public EventCallback<T> ItemDeleted { get; set; }
    [Parameter] public string Title { get; set; } = "Delete";
    [Parameter] public string Class { get; set; } = "";
}

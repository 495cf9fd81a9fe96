/*
 * Renders one setting as a labelled row: a label, plus an optional caption description, above a
 * control area that holds an editor component chosen at render time. The editor is picked in this
 * order: the attribute's custom editor, then the registry's entry for the exact property type,
 * then the registry's generic Enum entry for enum properties. If none matches, a warning text
 * naming the property type is shown instead. The chosen editor is hosted by a DynamicComponent and
 * receives the same Settings, Property, Attribute and OnValueChanged values this component was
 * given.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Aldania.Framework.Infrastructure.Settings;
using System.Reflection;

namespace Aldania.Framework.Components.Settings;

/// <summary>
/// Universal setting control component that uses a DynamicComponent
/// to render the appropriate editor based on property type
/// </summary>
public class DynamicSettingControl : ComponentBase
{
    /// <summary>
    /// Provides the type-based editor lookups used by TryGetEditorType.
    /// </summary>
    [Inject]
    private ISettingsEditorRegistry EditorRegistry { get; set; } = null!;

    [Parameter, EditorRequired]
    public SettingsBase Settings { get; set; } = null!;

    [Parameter, EditorRequired]
    public PropertyInfo Property { get; set; } = null!;

    [Parameter, EditorRequired]
    public SettingAttribute Attribute { get; set; } = null!;

    [Parameter]
    public EventCallback OnValueChanged { get; set; }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can diff frames across renders. Each
    /// branch has its own numbers (7–10 only with a description; 13–15 for the editor, 16–18 for
    /// the warning), which lets the diff tell which branch was emitted.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", ContainerClass);

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "mf-setting-label-row");
        builder.OpenComponent<MudText>(4);
        builder.AddComponentParameter(5, "Class", "mf-setting-label");
        // The cast gives the lambda a delegate type; AddComponentParameter takes object, so an
        // untyped lambda would not compile.
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(label => label.AddContent(0, Attribute.Label)));
        builder.CloseComponent();
        // A null or empty description leaves only the label in the label row.
        if (!string.IsNullOrEmpty(Attribute.Description))
        {
            builder.OpenComponent<MudText>(7);
            builder.AddComponentParameter(8, "Typo", Typo.caption);
            builder.AddComponentParameter(9, "Class", "mud-text-secondary mf-setting-description");
            builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(description => description.AddContent(0, Attribute.Description)));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "mf-setting-control");
        // When no editor is found, the control area shows the warning text rather than being left
        // empty.
        if (TryGetEditorType(out var editorType))
        {
            builder.OpenComponent<DynamicComponent>(13);
            // DynamicComponent creates editorType and assigns each dictionary entry to the
            // parameter of the same name. An editor that lacks one of these parameters fails at
            // render.
            builder.AddComponentParameter(14, "Type", editorType);
            // A new dictionary is built on every render, so the editor always receives the current
            // parameter values.
            builder.AddComponentParameter(15, "Parameters", GetEditorParameters());
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<MudText>(16);
            builder.AddComponentParameter(17, "Color", Color.Warning);
            builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(message =>
            {
                message.AddContent(0, "Unsupported setting type: ");
                message.AddContent(1, Property.PropertyType.Name);
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Attempts to find a suitable editor for the current property
    /// </summary>
    private bool TryGetEditorType(out Type? editorType)
    {
        // Check for custom editor first
        if (Attribute.CustomEditor != null)
        {
            editorType = Attribute.CustomEditor;
            return true;
        }

        // Check for built-in editor by property type
        if (EditorRegistry.HasEditorForType(Property.PropertyType))
        {
            // The exact type is checked before the enum fallback, so an enum type with its own
            // registration gets that editor rather than the generic one.
            editorType = EditorRegistry.GetEditorForType(Property.PropertyType);
            return true;
        }

        // Check for enum
        if (Property.PropertyType.IsEnum && EditorRegistry.HasEditorForType(typeof(Enum)))
        {
            // The Enum-keyed registration serves as the shared editor for any enum property that
            // has no exact match.
            editorType = EditorRegistry.GetEditorForType(typeof(Enum));
            return true;
        }

        // A false result sends BuildRenderTree to the unsupported-type warning.
        editorType = null;
        return false;
    }

    /// <summary>
    /// Gets the parameters to pass to the dynamic component
    /// </summary>
    private Dictionary<string, object?> GetEditorParameters()
    {
        // OnValueChanged is passed through unchanged, so when the editor invokes it, the callback
        // supplied by this component's parent runs.
        return new Dictionary<string, object?>
        {
            ["Settings"] = Settings,
            ["Property"] = Property,
            ["Attribute"] = Attribute,
            ["OnValueChanged"] = OnValueChanged
        };
    }

    /// <summary>
    /// Stacked adds a modifier class alongside the base class instead of replacing it.
    /// </summary>
    private string ContainerClass => Attribute.Stacked
        ? "mf-dynamic-setting-control mf-dynamic-setting-control--stacked"
        : "mf-dynamic-setting-control";
}

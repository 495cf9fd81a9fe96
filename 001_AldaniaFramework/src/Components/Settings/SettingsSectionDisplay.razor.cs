/*
 * Renders one settings object as a titled section. The section has a header with the object's icon
 * and display name, optional leading content, the visible settings split into groups, and optional
 * trailing content. GetSettingsGroups takes the settings list from SettingsPropertyCache for the
 * object's runtime type, then filters, orders and groups it. Each entry goes to
 * DynamicSettingControl together with the shared Settings object. A setting whose property name is
 * in MatchingProperties gets an extra highlight class. Every control's change is forwarded to
 * OnSettingChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using Aldania.Framework.Infrastructure.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Aldania.Framework.Components.Settings
{
    public class SettingsSectionDisplay : ComponentBase
    {
        [Parameter]
        [EditorRequired]
        public SettingsBase Settings { get; set; } = null!;
        
        [Parameter]
        public HashSet<string>? MatchingProperties { get; set; }

        [Parameter]
        public EventCallback OnSettingChanged { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // For example, SettingsId "general" gives the element id "section-general".
            builder.AddAttribute(1, "id", "section-" + Settings.SettingsId);
            builder.AddAttribute(2, "class", "mf-settings-section");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "mf-settings-section-header");
            builder.OpenComponent<MudIcon>(7);
            builder.AddComponentParameter(8, "Icon", Settings.Icon);
            builder.AddComponentParameter(9, "Class", "mr-2");
            builder.CloseComponent();
            builder.AddMarkupContent(10, "\n        ");
            builder.OpenComponent<MudText>(11);
            builder.AddComponentParameter(12, "Typo", Typo.h6);
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(title => title.AddContent(14, Settings.DisplayName)));
            builder.CloseComponent();
            builder.CloseElement();

            // BeginningContent and EndingContent are component types rendered through
            // DynamicComponent, which lets a section add its own markup before and after its
            // settings. A null value skips that part.
            if (Settings.BeginningContent != null)
            {
                builder.OpenComponent<DynamicComponent>(15);
                builder.AddComponentParameter(16, "Type", Settings.BeginningContent);
                builder.CloseComponent();
            }

            foreach (var group in GetSettingsGroups())
            {
                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "mf-settings-group");

                // Settings with no Group fall into the "" group, which is drawn without a header
                // line.
                if (!string.IsNullOrEmpty(group.Key))
                {
                    builder.OpenComponent<MudText>(20);
                    builder.AddComponentParameter(21, "Class", "mf-settings-group-header mud-text-secondary");
                    builder.AddAttribute(22, "ChildContent", (RenderFragment)(header => header.AddContent(23, group.Key)));
                    builder.CloseComponent();
                }

                foreach (var setting in group.Value)
                {
                    // Matching is by property name only. When MatchingProperties is null, nothing
                    // is highlighted.
                    var isMatch = MatchingProperties?.Contains(setting.Property.Name) ?? false;

                    builder.OpenElement(24, "div");
                    builder.AddAttribute(25, "class", "mf-setting-item " + (isMatch ? "mf-setting-match" : ""));
                    builder.OpenComponent<DynamicSettingControl>(27);
                    builder.AddComponentParameter(28, "Settings", Settings);
                    builder.AddComponentParameter(29, "Property", setting.Property);
                    builder.AddComponentParameter(30, "Attribute", setting.Attribute);
                    // Hands the section's own OnSettingChanged down to each control, so an edit in
                    // any control notifies this section's parent.
                    builder.AddComponentParameter(31, "OnValueChanged", EventCallback.Factory.Create(this, OnSettingChanged));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.CloseElement();
            }

            if (Settings.EndingContent != null)
            {
                builder.OpenComponent<DynamicComponent>(32);
                builder.AddComponentParameter(33, "Type", Settings.EndingContent);
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        private Dictionary<string, List<(PropertyInfo Property, SettingAttribute Attribute)>> GetSettingsGroups()
        {
            // Hidden settings are dropped first. OrderBy is stable, so settings with equal Order
            // values keep the cache's sequence, and GroupBy keeps that order inside each group. A
            // null Group and an empty Group merge under the same "" key.
            return SettingsPropertyCache.GetSettingProperties(Settings.GetType())
                .Where(x => !x.Attribute.Hide)
                .OrderBy(x => x.Attribute.Order)
                .GroupBy(x => x.Attribute.Group ?? "")
                .ToDictionary(g => g.Key, g => g.ToList());
        }
    }
}

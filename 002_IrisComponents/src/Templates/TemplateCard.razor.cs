/*
 * Renders one template as an outlined row with an icon, the template name and tooltip icon
 * buttons, each of which passes the template to a parent callback. Clicking the name previews it,
 * and FullMode adds Rename, Copy JSON and Export buttons. Rename sets _editing so the name becomes
 * a text field; committing a value writes Template.Name and raises OnRenamed, while blur only
 * leaves edit mode. Markup is built through nested render fragments, from BuildRenderTree to
 * BuildRow to BuildRowContent, with AddActionButton adding each button.
 */
using Iris.Components.Theme;
using Iris.Contracts.Templates.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Iris.Components.Templates;

public class TemplateCard : ComponentBase
{
	/// <summary>
	/// Chooses which branch BuildRowContent renders for the name: set by StartRename, cleared by
	/// OnNameChanged or by blur.
	/// </summary>
	private bool _editing;
	private MudTextField<string>? _nameField;

	/// <summary>
	/// _nameField is set only by the reference capture when the editing branch renders, and
	/// StateHasChanged only queues that render: the yield lets it run, so the field focused is the
	/// one just rendered and not one from an earlier rename.
	/// </summary>
	private async Task StartRename()
	{
		_editing = true;
		StateHasChanged();
		await Task.Yield();
		if (_nameField is not null)
		{
			await _nameField.FocusAsync();
		}
	}

	/// <summary>
	/// Changes Name on the instance the parent passed in, then leaves edit mode before OnRenamed
	/// runs, so the parent receives the already renamed template.
	/// </summary>
	private async Task OnNameChanged(string name)
	{
		Template.Name = name;
		_editing = false;
		await OnRenamed.InvokeAsync(Template);
	}

	protected override void BuildRenderTree(RenderTreeBuilder __builder)
	{
		__builder.OpenComponent<MudPaper>(0);
		__builder.AddComponentParameter(1, "Outlined", true);
		__builder.AddComponentParameter(2, "Class", "pa-3 mb-2");
		__builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildRow);
		__builder.CloseComponent();
	}

	private void BuildRow(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudStack>(0);
		builder.AddComponentParameter(1, "Row", true);
		builder.AddComponentParameter(2, "AlignItems", AlignItems.Center);
		builder.AddComponentParameter(3, "Spacing", 2);
		builder.AddComponentParameter(4, "ChildContent", (RenderFragment)BuildRowContent);
		builder.CloseComponent();
	}

	/// <summary>
	/// Each branch uses its own sequence range (3 to 9 for the field, 10 to 14 for the text), so
	/// diffing treats the text field and the text as different frames, and the buttons keep 15 to
	/// 20 in both cases.
	/// </summary>
	private void BuildRowContent(RenderTreeBuilder builder)
	{
		builder.OpenComponent<MudIcon>(0);
		builder.AddComponentParameter(1, "Icon", IrisIcons.Templates);
		builder.AddComponentParameter(2, "Size", Size.Small);
		builder.CloseComponent();

		if (_editing)
		{
			builder.OpenComponent<MudTextField<string>>(3);
			builder.AddComponentParameter(4, "Value", Template.Name);
			builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, OnNameChanged));
			// Blur leaves edit mode without touching Template.Name, so only a value delivered
			// through ValueChanged reaches the template.
			builder.AddComponentParameter(6, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, () => { _editing = false; }));
			builder.AddComponentParameter(7, "Underline", false);
			builder.AddComponentParameter(8, "Class", "flex-grow-1");
			builder.AddComponentReferenceCapture(9, value => _nameField = (MudTextField<string>)value);
			builder.CloseComponent();
		}
		else
		{
			builder.OpenComponent<MudText>(10);
			builder.AddComponentParameter(11, "Typo", Typo.body2);
			builder.AddComponentParameter(12, "Class", "flex-grow-1 cursor-pointer");
			// Clicking the name raises the same OnPreview callback as the Preview button.
			builder.AddComponentParameter(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPreview.InvokeAsync(Template)));
			builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, Template.Name)));
			builder.CloseComponent();
		}

		AddActionButton(builder, 15, "Preview", IrisIcons.Preview, () => OnPreview.InvokeAsync(Template));
		AddActionButton(builder, 16, "Duplicate", IrisIcons.Duplicate, () => OnDuplicate.InvokeAsync(Template));

		if (FullMode)
		{
			// Uses StartRename directly rather than a parent callback, because renaming begins
			// inside the card.
			AddActionButton(builder, 17, "Rename", IrisIcons.Edit, StartRename);
			AddActionButton(builder, 18, "Copy JSON", IrisIcons.Copy, () => OnCopy.InvokeAsync(Template));
			AddActionButton(builder, 19, "Export", IrisIcons.Export, () => OnExport.InvokeAsync(Template));
		}

		AddActionButton(builder, 20, "Delete", IrisIcons.Delete, () => OnDelete.InvokeAsync(Template), Color.Error);
	}

	/// <summary>
	/// OpenRegion gives each button its own sequence scope, so the inner numbers 0 to 4 can repeat
	/// across buttons. The outer sequence identifies the button, so Delete keeps 20 whether or not
	/// 17 to 19 render.
	/// </summary>
	private void AddActionButton(RenderTreeBuilder builder, int sequence, string text, string icon, Func<Task> onClick, Color? color = null)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<MudTooltip>(0);
		builder.AddComponentParameter(1, "Text", text);
		builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(buttonBuilder =>
		{
			buttonBuilder.OpenComponent<MudIconButton>(0);
			buttonBuilder.AddComponentParameter(1, "Icon", icon);
			buttonBuilder.AddComponentParameter(2, "Size", Size.Small);
			// Only Delete passes a color (Color.Error), and the other buttons keep MudIconButton's
			// default.
			if (color.HasValue)
			{
				buttonBuilder.AddComponentParameter(3, "Color", color.Value);
			}
			buttonBuilder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
			buttonBuilder.CloseComponent();
		}));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	/// <summary>
	/// Marked required and given no real default, because rendering and every callback read
	/// Template.
	/// </summary>
	[Parameter, EditorRequired]
	public Template Template { get; set; } = null!;

	[Parameter]
	public bool FullMode { get; set; }

	[Parameter]
	public EventCallback<Template> OnPreview { get; set; }

	[Parameter]
	public EventCallback<Template> OnCopy { get; set; }

	[Parameter]
	public EventCallback<Template> OnExport { get; set; }

	[Parameter]
	public EventCallback<Template> OnDuplicate { get; set; }

	[Parameter]
	public EventCallback<Template> OnDelete { get; set; }

	[Parameter]
	public EventCallback<Template> OnRenamed { get; set; }
}

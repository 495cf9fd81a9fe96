using System;

namespace Iris.Components.Templates;

/// <summary>
/// Defines a named function that can be invoked within template expressions
/// </summary>
/// <param name="Name">The function name used in template expressions</param>
/// <param name="Description">Human-readable description of what the function does</param>
/// <param name="CompatibleTypes">The entity types this function can be applied to</param>
/// <param name="Invoke">The implementation that receives arguments and returns the result</param>
public record TemplateFunction(
    string Name,
    string Description,
    string[] CompatibleTypes,
    Func<string[], string> Invoke
);

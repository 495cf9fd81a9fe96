/*
 * Record with no fields, so record value equality makes every instance equal to every other.
 */
namespace Iris.Components.NativeMenu.Commands;

public record TriggerPackageUpload();

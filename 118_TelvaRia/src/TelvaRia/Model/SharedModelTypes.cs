// The TelvaRia model names the entity id, the entity base and the possession report id without
// declaring them: they stand once in the tree, in the baseball model and in LanvaLix.Basketball.
// These aliases point the TelvaRia callers at those copies (each name is declared only once).
global using EntityId = Pelberia.Baseball.Model.EntityId;
global using Entity = Pelberia.Baseball.Model.Entity;
global using PossessionReportId = LanvaLix.Basketball.PossessionReportId;

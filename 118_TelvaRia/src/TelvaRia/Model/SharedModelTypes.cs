// The TelvaRia model names the entity id and the entity base without
// declaring them: they stand once in the tree, in the baseball model.
// These aliases point the TelvaRia callers at those copies (each name is declared only once).
global using EntityId = Pelberia.Baseball.Model.EntityId;
global using Entity = Pelberia.Baseball.Model.Entity;

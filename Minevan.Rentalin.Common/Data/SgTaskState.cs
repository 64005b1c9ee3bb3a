/*
 * Task states valued 0 to 5; aliases reuse them, for example SCHEDULED and Disabled equal Detenido
 * (2) and READY equals Encola (1).
 */
namespace Minevan.Rentalin.Common.Data
{
	public enum SgTaskState
	{
		Ejecutando,
		Encola,
		Detenido,
		Incorrecto,
		Correcto,
		Archivado,

		// Other spellings used by the callers
		RUNNING = Ejecutando,
		STARTED = Ejecutando,
		Active = Ejecutando,
		READY = Encola,
		Ready = Encola,
		QUEUED = Encola,
		Pending = Encola,
		Disabled = Detenido,
		Inactive = Detenido,
		NA = Detenido,
		SCHEDULED = Detenido,
		FAIL = Incorrecto,
		FAILED = Incorrecto,
		ENDED = Correcto,
		Ended = Correcto,
		ARCHIVED = Archivado
	}
}

namespace Minevan.Rentalin.Common.Data
{
	public enum SgTaskState
	{
		Ejecutando,
		Encola,
		Detenido,
		Incorrecto,
		Correcto,
		Archivado
	}
}

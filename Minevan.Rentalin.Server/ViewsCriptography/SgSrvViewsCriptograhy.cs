/*
 * Holds PostgreSQL statements, each of which creates or replaces a view named after a dimension
 * table plus "_view" and selects from that table. Dim maps a table name to its statement by exact,
 * case-sensitive comparison against 20 names. Every view except the dim_tiempo one passes chosen
 * columns through pgcrypto's decrypt, using Blowfish in CBC mode and a key literal cast to bytea,
 * and then through encode with the escape format. The ids and the creation and modification dates
 * pass through unchanged.
 */
namespace Minevan.Rentalin.Server.ViewsCriptography
{	
	public class SgSrvViewsCriptograhy
	{
		/// <summary>
		/// The class holds no instance state; callers use its static members.
		/// </summary>
		public SgSrvViewsCriptograhy()
		{
		}
        /// <summary>
        /// Returns the current value of the matching static field. The fields are public and not
        /// readonly, so an assignment elsewhere changes what comes back. A null name throws
        /// NullReferenceException, since Equals is called on it.
        /// </summary>
        public static string Dim(string aNameDim)
        {
            if (aNameDim.Equals("dim_actividad_economica"))
            {
                return dim_actividad_economica;
            }

            if (aNameDim.Equals("dim_calificacion"))
            {
                return dim_calificacion;
            }

            if (aNameDim.Equals("dim_cuenta_financiera"))
            {
                return dim_cuenta_financiera;
            }

            if (aNameDim.Equals("dim_cuenta_financiera_estrat"))
            {
                return dim_cuenta_financiera_estrat;
            }

            if (aNameDim.Equals("dim_cuenta_ponderacion_activos"))
            {
                return dim_cuenta_ponderacion_activos;
            }

            if (aNameDim.Equals("dim_destino_credito"))
            {
                return dim_destino_credito;
            }

            if (aNameDim.Equals("dim_destino_geografico"))
            {
                return dim_destino_geografico;
            }

            if (aNameDim.Equals("dim_entidad_financiera"))
            {
                return dim_entidad_financiera;
            }

            if (aNameDim.Equals("dim_estado_cartera"))
            {
                return dim_estado_cartera;
            }

            if (aNameDim.Equals("dim_indicador_financiero"))
            {
                return dim_indicador_financiero;
            }

            if (aNameDim.Equals("dim_moneda"))
            {
                return dim_moneda;
            }

            if (aNameDim.Equals("dim_rango_monto"))
            {
                return dim_rango_monto;
            }

            if (aNameDim.Equals("dim_tiempo"))
            {
                return dim_tiempo;
            }

            if (aNameDim.Equals("dim_tipo_credito"))
            {
                return dim_tipo_credito;
            }

            if (aNameDim.Equals("dim_tipo_deposito"))
            {
                return dim_tipo_deposito;
            }

            if (aNameDim.Equals("dim_tipo_garantia"))
            {
                return dim_tipo_garantia;
            }

            if (aNameDim.Equals("dim_tipo_moneda"))
            {
                return dim_tipo_moneda;
            }

            if (aNameDim.Equals("dim_tipo_monto"))
            {
                return dim_tipo_monto;
            }

            if (aNameDim.Equals("dim_tipo_tasa_interes"))
            {
                return dim_tipo_tasa_interes;
            }

            if (aNameDim.Equals("dim_variable_macroeconomica"))
            {
                return dim_variable_macroeconomica;
            }

                    // Fallback for any unmatched name, including a case variant such as
                    // DIM_MONEDA; the returned value is not a SQL statement.
                    return "NOT";
        }

        /// <summary>
        /// Each statement is built from string pieces whose own spaces keep SQL tokens apart. Here,
        /// without the space before SELECT the text would read ASSELECT. This view decrypts nombre.
        /// </summary>
        public static string dim_actividad_economica =
            "CREATE OR REPLACE VIEW dim_actividad_economica_view AS" +
            " SELECT id_actividad_economica," +
            "encode(decrypt" +
            "(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre," +
            "fecha_creacion,fecha_modificacion FROM " +
            " dim_actividad_economica;";

        /// <summary>
        /// decrypt returns bytea, and encode with 'escape' turns it into text. Zero bytes and bytes
        /// with the high bit set are written as backslash octal codes, so a UTF-8 ñ shows as
        /// \303\261. Decrypts nombre.
        /// </summary>
        public static string dim_calificacion =
            "CREATE OR REPLACE VIEW dim_calificacion_view AS " +
            "SELECT id_calificacion,encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre, " +
            "   fecha_creacion,fecha_modificacion FROM " +
            " dim_calificacion;" ;

        /// <summary>
        /// Decrypts the four parent_level columns and nombre, while id_scbm is selected as stored.
        /// Rerunning replaces the view, and PostgreSQL only accepts the replacement if the existing
        /// columns keep their names, order and types; new columns may be added only at the end.
        /// </summary>
        public static string dim_cuenta_financiera =
            "CREATE OR REPLACE VIEW dim_cuenta_financiera_view AS " +
            "SELECT id_cuenta_financiera,id_scbm,encode(decrypt(parent_level_0, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS parent_level_0," +
            "encode(decrypt(parent_level_1, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS parent_level_1,encode(decrypt(parent_level_2, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS parent_level_2," +
            "encode(decrypt(parent_level_3, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS parent_level_3,encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre," +
            " fecha_creacion,fecha_modificacion FROM " +
            " dim_cuenta_financiera;";


        /// <summary>
        /// Decrypts level_0 through level_3 and nombre with the same key and cipher as the other
        /// views.
        /// </summary>
        public static string dim_cuenta_financiera_estrat =
            "CREATE OR REPLACE VIEW dim_cuenta_financiera_estrat_view AS " +
            "SELECT id_cuenta_financiera_estrat," +
            "encode(decrypt(level_0, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS level_0,encode(decrypt(level_1, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS level_1," +
            "encode(decrypt(level_2, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS level_2,encode(decrypt(level_3, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS level_3,encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre," +
            " fecha_creacion,fecha_modificacion FROM " +
            " dim_cuenta_financiera_estrat;";
   
        /// <summary>
        /// Decrypts only nombre; the id and both date columns are kept as stored.
        /// </summary>
        public static string dim_cuenta_ponderacion_activos =
            "CREATE OR REPLACE VIEW dim_cuenta_ponderacion_activos_view AS " +
            "SELECT id_cuenta_ponderacion_activos,encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre," +
            "fecha_creacion,fecha_modificacion FROM " +
            " dim_cuenta_ponderacion_activos;";

        /// <summary>
        /// Decrypts only nombre; the trailing space after the semicolon does not change the
        /// statement.
        /// </summary>
        public static string dim_destino_credito =
            "CREATE OR REPLACE VIEW dim_destino_credito_view AS " +
            "SELECT id_destino_credito,encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre, " +
            "fecha_creacion,fecha_modificacion FROM " +
            " dim_destino_credito; " ;

        /// <summary>
        /// Same shape as dim_destino_credito, over its own table, and decrypts only nombre.
        /// </summary>
        public static string dim_destino_geografico =
            "CREATE OR REPLACE VIEW dim_destino_geografico_view AS " +
            "SELECT id_destino_geografico,encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre, " +
            "fecha_creacion,fecha_modificacion FROM " +
            " dim_destino_geografico;";

        /// <summary>
        /// Decrypts abreviacion, nombre and tipo, so all three come out as text.
        /// </summary>
        public static string dim_entidad_financiera =
            "CREATE OR REPLACE VIEW dim_entidad_financiera_view AS " +
            "SELECT id_entidad_financiera,encode(decrypt(abreviacion, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS abreviacion," +
            "encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre, encode(decrypt(tipo, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS tipo, " +
            "fecha_creacion,fecha_modificacion FROM " +
            " dim_entidad_financiera;";

        /// <summary>
        /// Decrypts only nombre.
        /// </summary>
        public static string dim_estado_cartera =
            "CREATE OR REPLACE VIEW dim_estado_cartera_view AS " +
            "SELECT id_estado_cartera,encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre, " +
            " fecha_creacion,fecha_modificacion FROM " +
            " dim_estado_cartera; " ;

        /// <summary>
        /// Decrypts nombre and tipo, but selects descripcion as stored without running it through
        /// decrypt.
        /// </summary>
        public static string dim_indicador_financiero =
            "CREATE OR REPLACE VIEW dim_indicador_financiero_view AS " +
            "SELECT id_indicador_financiero," +
            "encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre, descripcion," +
            "encode(decrypt(tipo, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS tipo," +
            " fecha_creacion,fecha_modificacion FROM " +
            " dim_indicador_financiero; " ;

        /// <summary>
        /// Decrypts codigo_iso, nombre, pais and nombre_completo; fecha_entrada_vigencia passes
        /// through unchanged, ahead of fecha_creacion and fecha_modificacion.
        /// </summary>
        public static string dim_moneda =
            "CREATE OR REPLACE VIEW dim_moneda_view AS " +
            "SELECT id_moneda,encode(decrypt(codigo_iso, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS codigo_iso," +
            " encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre," +
            "encode(decrypt(pais, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS pais," +
            "encode(decrypt(nombre_completo, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre_completo, fecha_entrada_vigencia," +
            "fecha_creacion,fecha_modificacion FROM " +
            " dim_moneda;";

        /// <summary>
        /// Decrypts descripcion, the only column it runs through decrypt.
        /// </summary>
        public static string dim_rango_monto =
            "CREATE OR REPLACE VIEW dim_rango_monto_view AS " +
            "SELECT id_rango_monto,encode(decrypt(descripcion, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS descripcion, " +
            " fecha_creacion,fecha_modificacion FROM " +
            " dim_rango_monto; " ;

        /// <summary>
        /// Decrypts only nombre.
        /// </summary>
        public static string dim_tipo_credito =
            "CREATE OR REPLACE VIEW dim_tipo_credito_view AS " +
            "SELECT id_tipo_credito,encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre, " +
            " fecha_creacion,fecha_modificacion FROM " +
            " dim_tipo_credito; " ;

        /// <summary>
        /// Decrypts descripcion rather than nombre.
        /// </summary>
        public static string dim_tipo_deposito =
            "CREATE OR REPLACE VIEW dim_tipo_deposito_view AS " +
            "SELECT id_tipo_deposito,encode(decrypt(descripcion, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS descripcion, " +
            " fecha_creacion,fecha_modificacion FROM " +
            " dim_tipo_deposito;";

        /// <summary>
        /// Decrypts level_0, level_1 and nombre.
        /// </summary>
        public static string dim_tipo_garantia =
            "CREATE OR REPLACE VIEW dim_tipo_garantia_view AS " +
            "SELECT id_tipo_garantia,encode(decrypt(level_0, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS level_0, " +
            "encode(decrypt(level_1, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS level_1,   encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre," +
            " fecha_creacion,fecha_modificacion FROM " +
            " dim_tipo_garantia;";

        /// <summary>
        /// Decrypts only nombre.
        /// </summary>
        public static string dim_tipo_moneda =
            "CREATE OR REPLACE VIEW dim_tipo_moneda_view AS " +
            "SELECT id_tipo_moneda, encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre, " +
            "fecha_creacion,fecha_modificacion " +
            " FROM " +
            " dim_tipo_moneda;";

        /// <summary>
        /// Decrypts descripcion.
        /// </summary>
        public static string dim_tipo_monto =
            "CREATE OR REPLACE VIEW dim_tipo_monto_view AS " +
            "SELECT id_tipo_monto,encode(decrypt(descripcion, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS descripcion," +
            "fecha_creacion,fecha_modificacion FROM " +
            " dim_tipo_monto;";

        /// <summary>
        /// Decrypts tipo_tasa and tasa, so both reach readers of the view as escaped text.
        /// </summary>
        public static string dim_tipo_tasa_interes =
            "CREATE OR REPLACE VIEW dim_tipo_tasa_interes_view AS " +
            "SELECT id_tipo_tasa_interes,encode(decrypt(tipo_tasa, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS tipo_tasa,encode(decrypt(tasa, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS tasa, " +
            "fecha_creacion,fecha_modificacion " +
            " FROM " +
            " dim_tipo_tasa_interes;";

        /// <summary>
        /// Decrypts level_0, level_1 and nombre; descripcion is selected as stored.
        /// </summary>
        public static string dim_variable_macroeconomica =
            "CREATE OR REPLACE VIEW dim_variable_macroeconomica_view AS " +
            "SELECT id_variable_macroeconomica,encode(decrypt(level_0, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS level_0,encode(decrypt(level_1, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS level_1,encode(decrypt(nombre, 'ENCRYPTION_KEY'::bytea, 'bf-cbc'::text), 'escape'::text) AS nombre,descripcion,fecha_creacion,fecha_modificacion" +
            " FROM " +
            " dim_variable_macroeconomica;";

        /// <summary>
        /// Decrypts nothing: every column from fecha through es_feriado is selected as stored. The
        /// tab character after id_tiempo is only whitespace.
        /// </summary>
        public static string dim_tiempo =
            "CREATE OR REPLACE VIEW dim_tiempo_view AS " +
            "SELECT id_tiempo," +
            "\tfecha, dia, mes,anio, dia_mes, semana_anio, mes_anio, trimestre, es_fin_de_semana, es_feriado, fecha_creacion, fecha_modificacion" +
            " FROM " +
            " dim_tiempo;";
	}
}

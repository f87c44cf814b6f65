/*
 * Service contract for a type: fetch by int id, add, update, delete and save.
 */
namespace SYSADEX.PortalEmpleo.Dominio.Interfaces
{
    public interface IServicio<T> where T : class
    {
        T Obtener(int id);
        void Borrar(T obj);
        void Actualizar(T obj);
        void Anyadir(T obj);
        void GuardarCambios();
    }
}

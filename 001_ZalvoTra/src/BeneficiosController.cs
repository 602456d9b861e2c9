/*
 * Declares an empty controller class whose only member is a parameterless constructor.
 */
namespace ZalvoTra {
    public class BeneficiosController {
        public BeneficiosController() {
            
        }
    }
}

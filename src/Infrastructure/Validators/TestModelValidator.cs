/*
 * Requires TestModel.Test to be non-null; an empty string still passes NotNull.
 */
using FluentValidation;
using Web.Framework.Common.Models;

namespace Web.Framework.Common.Infrastructure.Validators
{
    public class TestModelValidator : AbstractValidator<TestModel>
    {
        public TestModelValidator()
        {
            RuleFor(x => x.Test).NotNull().WithMessage("Test is required");
        }
    }
}

// The grammar of the formula activity's expressions, written from the contexts that IFormulaVisitor,
// IFormulaListener and FormulaWorkflowVisitor use. The build generates FormulaLexer and FormulaParser from it
// (Antlr4.CodeGenerator); the visitor and listener interfaces and base classes are the ones beside this file.
grammar Formula;

formula       : expr EOF ;
expr          : andOrExpr ;
andOrExpr     : e+=boolExpr (op+=(AND | OR) e+=boolExpr)* ;
boolExpr      : e+=concatenation (op+=(GT | GTE | LT | LTE | EQ | NEQ) e+=concatenation)* ;
// Text is joined only where "&" stands, after the arithmetic on either side; a single operand keeps its own type.
concatenation : e+=addSub (CONCAT e+=addSub)+       # stringExpr
              | addSub                             # attribute
              ;
addSub        : e+=multExpr (op+=(ADD | SUB) e+=multExpr)* ;
multExpr      : e+=power (op+=(MULT | DIV | INTDIV | MODULO) e+=power)* ;
power         : exponentExpr POW unaryExpr         # exponent
              | exponentExpr                       # field
              ;
exponentExpr  : unaryExpr                          # unaryExpression ;
unaryExpr     : SUB operand                        # minus
              | ADD operand                        # plus
              | NOT operand                        # not
              | operand                            # operandExpression
              ;
operand       : literal                            # literalExpression
              | funcExpr                           # functionExpression
              | TOKEN                              # token
              | LPAREN andOrExpr RPAREN            # parens
              | LBRACK (e+=andOrExpr (COMMA e+=andOrExpr)*)? RBRACK  # array
              ;
literal       : NUM                                # number
              | ENOTATION                          # eNotation
              | STR                                # string
              | BOOL                               # boolean
              | CVAL                               # collection
              | DCVAL                              # doubleComplex
              ;
funcExpr      : FUNC e+=optionalParam (COMMA e+=optionalParam)* RPAREN  # function ;
// An empty slot, as in F(a,,b) or F(), is an omitted optional parameter.
optionalParam : andOrExpr? ;

// The lexer rules stand in this order so that GT..NEQ get the types 27..32 that
// FunctionLibrary.CompareEvalResult switches on.
ENOTATION : DIGITS ('.' DIGITS)? [eE] [+-]? DIGITS ;
NUM       : DIGITS ('.' DIGITS)? | '.' DIGITS ;
STR       : '"' (~'"' | '""')* '"' ;
BOOL      : [Tt][Rr][Uu][Ee] | [Ff][Aa][Ll][Ss][Ee] ;
TOKEN     : '%' PARENS ;
DCVAL     : NAME '.' NAME '.' NAME ;
CVAL      : NAME '.' NAME ;
FUNC      : NAME '(' ;
LPAREN    : '(' ;
RPAREN    : ')' ;
LBRACK    : '[' ;
RBRACK    : ']' ;
COMMA     : ',' ;
ADD       : '+' ;
SUB       : '-' ;
MULT      : '*' ;
INTDIV    : '//' ;
DIV       : '/' ;
MODULO    : '#' ;
POW       : '^' ;
AND       : '&&' ;
OR        : '||' ;
CONCAT    : '&' ;
NOT       : '!' ;
WS        : [ \t]+ -> skip ;
NEWLINE   : [\r\n]+ -> skip ;
GT        : '>' ;
GTE       : '>=' ;
LT        : '<' ;
LTE       : '<=' ;
EQ        : '=' ;
NEQ       : '<>' ;
// Any other character is a token of its own, so that the parser rejects it instead of the lexer dropping it.
ERR       : . ;

fragment DIGITS : [0-9]+ ;
fragment NAME   : [A-Za-z_] [A-Za-z_0-9]* ;
// A workflow token %(...) may hold nested parentheses and tokens: %(Field#[%(Index)]#).
fragment PARENS : '(' (~[()] | PARENS)* ')' ;
